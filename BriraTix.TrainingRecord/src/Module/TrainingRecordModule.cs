/*
 * Registers the model as one shared instance and the check command anew per resolve, then points
 * the model's write and archive folders at subfolders of the registry's data location.
 */
using BriraTix.Core.Interface;
using BriraTix.TrainingRecord.Commands;
using BriraTix.TrainingRecord.Model;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.TrainingRecord.Module;

[Module(ModuleName = "TrainingRecordModule")]
public class TrainingRecordModule : IModule {
    public void RegisterTypes(IContainerRegistry containerRegistry) {
        containerRegistry.RegisterSingleton<ITRModel, TRModel>();
        containerRegistry.Register<ITrainingRecordCheckCommand, TrainingRecordCheckCommand>();
    }

    public void OnInitialized(IContainerProvider containerProvider) {
        // Both paths are set on the singleton, so every later resolve sees them.
        containerProvider.Resolve<ITRModel>().TrWriteLocation =
            containerProvider.Resolve<IQuatetroRegistry>().DataLocation + "//QUATETRO_DATA";
        containerProvider.Resolve<ITRModel>().TrArchiveLocation =
            containerProvider.Resolve<IQuatetroRegistry>().DataLocation + "//QUATETRO_ARCHIVE";
    }
}
