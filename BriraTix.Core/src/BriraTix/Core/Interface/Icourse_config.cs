/*
 * Describes one course configuration as settable text fields, a WPF bitmap icon, and untyped lists
 * of locales and configs.
 */
using System.Collections;
using System.Windows.Media.Imaging;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// One course configuration read from a course_config file.
    /// </summary>
    public interface Icourse_config
    {
        /// <summary>
        /// Menu building compares this with course ids, ignoring case, to decide whether a built-in
        /// course needs a disk check.
        /// </summary>
        string Code { get; set; }
        string Name { get; set; }
        string Version { get; set; }
        string ToolsVersion { get; set; }
        string DefaultLocale { get; set; }
        BitmapImage Icon { get; set; }
        ArrayList Locales { get; set; }
        ArrayList Configs { get; set; }
    }
}
