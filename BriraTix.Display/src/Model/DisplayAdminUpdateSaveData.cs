/*
 * Writes the settings chosen on the display admin update screen to configuration, and asks the
 * user to restart when the chosen language differs from the configured locale. SaveData stores the
 * resolution, show-on and bottom bar values at once, then publishes a MessageBoxEvent built by
 * GetMessageBox. The locale itself is written only from that message box's completion action,
 * after the user picks Restart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using Prism.Events;
using Prism.Ioc;
using BriraTix.Display.ViewModel;

namespace BriraTix.Display.Model;

public class DisplayAdminUpdateSaveData
{
	private readonly ICustomLogger _customLogger;

	private readonly IQuatetroConfig _sisConfig;

	private readonly IUserSettings _userSettings;

	private readonly IMessages _messages;

	private readonly ObservableCollection<IDbCourse> _coursesToDownload;

	private readonly IEventAggregator _eventAggregator;

	public DisplayAdminUpdateSaveData(IContainerProvider containerProvider)
	{
		_userSettings = containerProvider.Resolve<IUserSettings>();
		_customLogger = containerProvider.Resolve<ICustomLogger>();
		_sisConfig = containerProvider.Resolve<IQuatetroConfig>();
		_messages = containerProvider.Resolve<IMessages>();
		_eventAggregator = containerProvider.Resolve<IEventAggregator>();

		// Named registration. Only its FileSelectedToDownload flags are read, to decide whether
		// the prompt warns about downloads.
		_coursesToDownload = containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload");
	}

	public void SaveData(object vm)
	{
		try
		{
			if (vm is DisplayAdminUpdateViewModel viewModel)
			{
				_sisConfig.UpdateConfigValue("//training_module//display_resolution", viewModel.SelectedResolutionValue);
				_sisConfig.UpdateConfigValue("//training_module//display_show_on", viewModel.SelectedShowOnValue);
				_sisConfig.UpdateConfigValue("//training_module//bottombar_show", viewModel.SelectedUnansweredValue);
				var selectedLanguage = viewModel.SelectedLanguage;
				var localeKey = _sisConfig.getConfigValue("//startup//locale");
				// Picking the language that is already configured ends here with no prompt, and
				// the three values above stay saved in either case.
				if (localeKey.Equals(selectedLanguage)) return;

				_eventAggregator.GetEvent<MessageBoxEvent>().Publish(GetMessageBox(selectedLanguage));
			}
		}
		catch (Exception ex)
		{
			_customLogger.LogException(ex);
		}
		finally
		{
			// Clears any override cursor on every path, including the early return and a parameter
			// of another type.
			Mouse.OverrideCursor = null;
		}
	}

	public MessageBoxEventParameters GetMessageBox(string selectedLanguage)
	{
		var isFileSelectedToDownload = _coursesToDownload.Where(p => p.FileSelectedToDownload).Any();
		// For example, with three courses of which one is flagged, the downloads warning is
		// appended on a new line. With none flagged, or an empty collection, the message is the
		// restart text alone.
		var message = _messages.getMessage("RestartAndApplyChangesMessage") + (isFileSelectedToDownload ? Environment.NewLine + _messages.getMessage("CourseDownloadsWillBeStoppedMessage") : string.Empty);

		return new MessageBoxEventParameters
		{
			WindowTitle = _messages.getMessage("Question"),
			MessageText = message,
			ButtonDefs = new Dictionary<string, CustomMessageBoxResult>
			{
				{ _messages.getMessage("Restart"), CustomMessageBoxResult.OK },
				{ _messages.getMessage("Cancel"), CustomMessageBoxResult.Cancel }
			},
			WindowIcon = CustomMessageBoxIcon.Question,
			OnCompleteAction = new Action<CustomMessageBoxResult?>((result) =>
			{
				try
				{
					// Cancel or a null result leaves the locale and all flags unchanged.
					if (result != CustomMessageBoxResult.OK)
						return;

					Mouse.OverrideCursor = Cursors.Wait;
					// The locale, the language-changed flag and IsRestart are all set before
					// RestartPlayerWithUpdates is called.
					_sisConfig.UpdateConfigValue("//startup//locale",
											selectedLanguage);
					_userSettings.SetIsLanguageChanged(true);
					_sisConfig.IsRestart = "Yes";
					RestartUtils.RestartPlayerWithUpdates(false, false);
				}
				catch (Exception ex)
				{
					_customLogger.LogException(ex);
				}
				finally
				{
					Mouse.OverrideCursor = null;
				}
			})
		};
	}
}
