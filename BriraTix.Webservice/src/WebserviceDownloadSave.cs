/*
 * Applies the choices made on the download screen. It stores the auto-sync setting in
 * configuration. It then starts at most one download command, picked by which checkboxes are
 * ticked. Every exception raised inside the try is logged and swallowed, so callers cannot tell
 * whether the save worked.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice;

internal class WebserviceDownloadSave : IWebserviceDownloadSave
{
    private ICustomLogger _customLogger;

    public void SaveData(IContainerProvider containerProvider, object vm, IQuatetroConfig sisConfig)
    {
        // The logger is resolved outside the try, so a failure here propagates to the caller.
        _customLogger = containerProvider.Resolve<ICustomLogger>();

        try
        {
        WebserviceDownloadViewModel wbdvm = vm as WebserviceDownloadViewModel;
        if (wbdvm == null)
        {
            // This exception is caught just below and only logged; nothing is saved when the
            // argument is the wrong type.
            throw new Exception("WebserviceDownloadViewModel was null");
        }

        bool autoSyncValue = wbdvm.LMSAutomaticDownloadValue;
        // The flag is stored as the string "yes" or "no" before any download starts.
        sisConfig.UpdateConfigValue("//startup//auto_sync", autoSyncValue ? "yes" : "no");

        // Content selection is flagged independently of the chain below, so with users and content
        // both ticked, ShowDownloadContent becomes true and the users command runs.
        if (wbdvm.IsDownloadContentChecked)
        {
            containerProvider.Resolve<IWebserviceViewModel>().ShowDownloadContent = true;
        }

        // Only the first matching branch runs: both lists use the combined command, and the file
        // download view opens only when neither users nor courses is ticked.
        if (wbdvm.IsDownloadUsersChecked && wbdvm.IsDownloadCoursesChecked)
        {
            containerProvider.Resolve<IDownloadCoursesAndUsersCommand>().Execute(null);
        }
        else if (wbdvm.IsDownloadUsersChecked)
        {
            containerProvider.Resolve<IDownloadUsersCommand>().Execute(null);
        }
        else if (wbdvm.IsDownloadCoursesChecked)
        {
            containerProvider.Resolve<IDownloadCoursesCommand>().Execute(null);
        }
        else if (wbdvm.IsDownloadContentChecked)
        {
            containerProvider.Resolve<IWebserviceDownloadFileViewCommand>().Execute(null);
        }
        }

        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }
}
