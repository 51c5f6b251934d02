/*
 * Holds the per-locale details that ReadConfig reads from a module's locale config.xml. Comps
 * starts as an empty list so comp values can be appended without a null check.
 */
using System.Collections;
using BriraTix.Core.Interface;

namespace BriraTix.CourseConfig.Model
{
    public class LocaleConfigs : ILocaleConfigs
    {
        public LocaleConfigs()
        {
            Comps = new ArrayList();
        }

        public string Locale { get; set; }

        public string Name { get; set; }

        public string ReadingLevel { get; set; }

        public string Audience { get; set; }

        public string Level { get; set; }

        public string Count { get; set; }

        public string Duration { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public ArrayList Comps { get; set; }
    }
}
