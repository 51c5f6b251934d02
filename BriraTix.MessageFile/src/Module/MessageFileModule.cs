/*
 * Registers Messages in the Prism container as the one shared IMessages instance, so every
 * consumer sees the same default locale.
 */
using System.Windows;
using BriraTix.Core.Interface;
using BriraTix.MessageFile.Model;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BriraTix.MessageFile.Module
{
    /// <summary>
    /// Gives this module's views the sort hint "01" in Prism regions.
    /// </summary>
    [Prism.Regions.ViewSortHint("01")]
    [Prism.Modularity.Module(ModuleName = "MessageFileModule")]
    public class MessageFileModule : IModule
    {
        /// <summary>
        ///     RegisterTypes
        /// </summary>
        /// <param name="containerRegistry"></param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IMessages, Messages>();
        }


        /// <summary>
        ///     OnInitialized
        /// </summary>
        /// <param name="containerProvider"></param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
