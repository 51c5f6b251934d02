/*
 * Prism module that registers the two help commands so other code can resolve them by interface;
 * it does nothing on initialization.
 */
using BriraTix.Core.Interface;
using BriraTix.Help.Commands;
using System.Windows;
using Prism.Ioc;
using Prism.Modularity;
using System.Runtime;

namespace BriraTix.Help.Module
{
    [Prism.Modularity.Module(ModuleName = "HelpModule")]
    public class HelpModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient in Prism, so each resolve builds a new command instance.
            containerRegistry.Register<IViewHelpCommand, ViewHelpCommand>();
            containerRegistry.Register<IClientMediaViewCommand, ClientMediaViewCommand>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
