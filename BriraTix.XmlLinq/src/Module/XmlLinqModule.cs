/*
 * Prism module that wires the XML file reader and writer into the container and does no work at
 * startup.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;
using BriraTix.XmlLinq.Model;

namespace BriraTix.XmlLinq.Module
{
    [Prism.Modularity.Module(ModuleName = "XmlLinqModule")]
    public class XmlLinqModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Plain registration gives callers a new instance on each resolve.
            containerRegistry.Register<IXmlLinq, XmlLinqIO>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
