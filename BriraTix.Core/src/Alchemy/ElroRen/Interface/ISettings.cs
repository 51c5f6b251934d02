/*
 * Logging and event settings: Prism thread option, log category and priority, an append flag, and
 * a data path.
 */
using BriraTix.Core.Infrastructure;
using Prism.Events;

namespace BriraTix.Core.Interface {
    public interface ISettings {
        ThreadOption ThreadOption { get; set; }

        Category LogCategory { get; set; }

        Priority Priority { get; set; }

        bool AppendToLogFile { get; set; }

        string DataPath { get; set; }
    }
}
