/*
 * Plain settings holder implementing ISettings, carrying a Prism ThreadOption, a log category, a
 * priority, a log-append flag and a data path.
 */
using BriraTix.Core.Interface;
using Prism.Events;

namespace BriraTix.Core.Model
{
    public class Settings : ISettings
    {
        public ThreadOption ThreadOption { get; set; }

        public Category LogCategory { get; set; }
        public Priority Priority { get; set; }

        public bool AppendToLogFile { get; set; }

        public string DataPath { get; set; }
    }
}
