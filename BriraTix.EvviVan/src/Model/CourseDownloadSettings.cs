/*
 * Writes the automatic course download choice from CourseDownloadSettingsViewModel to the
 * "//settings//automatic_course_downloads" config key, and logs any exception instead of throwing
 * it.
 */
using System;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Model
{
    public class CourseDownloadSettings : ICourseDownloadSettings
    {
        private readonly ICustomLogger _customLogger;
        public CourseDownloadSettings(ICustomLogger tempLogger)
        {
            _customLogger = tempLogger;
        }
        public void SaveData(object vm, IQuatetroConfig sisConfig)
        {
            try
            {
                // A vm of any other type casts to null and nothing is written.
                // RawSelectedAutomaticCourseUpdates is stored exactly as given.
                var viewModel = vm as CourseDownloadSettingsViewModel;                
                if (viewModel != null) sisConfig.UpdateConfigValue("//settings//automatic_course_downloads", viewModel.RawSelectedAutomaticCourseUpdates);

            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
