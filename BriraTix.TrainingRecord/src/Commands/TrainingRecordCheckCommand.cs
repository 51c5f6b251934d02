/*
 * Runs the put-records command only when the training-record model finds at least one XML file;
 * the command always reports itself executable, and its message text is looked up once and cached.
 */
using System;
using System.Windows.Input;
using BriraTix.Core.Interface;
using System.Linq;
using Prism.Ioc;

namespace BriraTix.TrainingRecord.Commands;

public class TrainingRecordCheckCommand : ITrainingRecordCheckCommand, ICommand {
    private readonly IMessages _msgFile;
    private readonly IContainerProvider _containerProvider;
    private string _trainingRecordsFoundMessage;


    public TrainingRecordCheckCommand(IContainerProvider containerProvider) {
        _containerProvider = containerProvider;
        _msgFile = _containerProvider.Resolve<IMessages>();
    }

    /// <summary>
    /// The ??= caches the lookup; a null result is fetched again on the next read.
    /// </summary>
    public string TrainingRecordsFoundMessage =>
        _trainingRecordsFoundMessage ??= _msgFile.getMessage("TrainingRecordsFoundMessage");

    public bool CanExecute(object param) => true;

    public event EventHandler CanExecuteChanged;

    public void Execute(object param) {
        // A new model lookup runs on every Execute.
        if (_containerProvider.Resolve<ITRModel>().GetTrainingRecords().Any())
            ((ICommand)_containerProvider.Resolve<IPutTrainingRecordsCommand>()).Execute(null);
    }
}
