/*
 * Registers the zip services with the Prism container so each interface resolves to its
 * implementation. Plain Register means every resolve builds a new instance. OnInitialized does
 * nothing, so all setup happens at registration.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Zip.Module
{
    [Prism.Modularity.Module(ModuleName = "ZipModule")]
    public class ZipModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ICompress, Compress>();
            containerRegistry.Register<IUnCompressCreator, UnCompressCreator>();
            containerRegistry.Register<IUnCompressCompany, UnCompressCompany>();
            containerRegistry.Register<IUncompressAlchemyCourse, UncompressAlchemyCourse>();
            containerRegistry.Register<IUncompressPlaybook, UncompressPlaybook>();
            containerRegistry.Register<IUnCompressContentPlayer, UnCompressContentPlayer>();
            // Only CheckIfZipIsValid goes through this interface; the extraction helpers on
            // ZipUtils are static and are called directly by class name.
            containerRegistry.Register<IZipUtils, Model.ZipUtils>();
            containerRegistry.Register<ICompressSupportFiles, CompressSupportFiles>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            
        }
    }
}
