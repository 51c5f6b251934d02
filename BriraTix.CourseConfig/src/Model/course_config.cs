/*
 * Holds one module's configuration as CourseConfigsXML builds it. Metadata text comes from
 * config.xml, and LoadConfigs sets Icon. Locales and Configs start empty, and ReadConfig appends
 * locale codes and LocaleConfigs entries to them.
 */
using System.Collections;
using System.Windows.Media.Imaging;
using BriraTix.Core.Interface;

namespace BriraTix.CourseConfig.Model
{
    public class course_config : Icourse_config
    {
        public course_config()
        {
            Locales = new ArrayList();
            Configs = new ArrayList();
        }

        public string Version { get; set; }

        public string ToolsVersion { get; set; }

        public string Date { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public BitmapImage Icon { get; set; }

        public string Questions { get; set; }

        public string Author { get; set; }

        public string DefaultLocale { get; set; }

        public string Duration { get; set; }

        public ArrayList Locales { get; set; }

        public ArrayList Configs { get; set; }
    }
}
