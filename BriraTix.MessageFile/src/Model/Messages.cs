/*
 * Looks up localized message text by id and turns anchor elements in that text into command-bound
 * hyperlinks. Every lookup goes through GetText, which uses the locale passed in or, when none is
 * given, the default locale read from configuration at construction or later set by
 * ChangeDefaultLocale. The getMessage overload that takes a CommandNames value fetches the text,
 * picks a command binding path, and rewrites each anchor that has no href into one whose href
 * holds that binding.
 */
using System.Text.RegularExpressions;
using Alchemy.Localization;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.MessageFile.Module;

namespace BriraTix.MessageFile.Model
{
    /// <summary>
    ///      application error messages,console output
    /// </summary>
    public class Messages : IMessages
    {
        /// <summary>
        /// Rebuilt on every call to the command-link overload of getMessage and used only there.
        /// </summary>
        private Regex _regex;
        public string xmlFileName { get; set; }
        public object ChildWindow { get; set; }
        public object SelectedCommand { get; set; }
        public object SelectedView { get; set; }
        public string Advanced { get; set; }
        public string DisposeModelName { get; set; }
        public bool IsMainAlreadyLoaded { get; set; }
        public string singleSetOffRemoteId { get; set; }

        /// <summary>
        /// Holds the text being rewritten; each command-link call overwrites it before use, so
        /// nothing carries over between calls.
        /// </summary>
        private string _stringContainingLinks = string.Empty;
        private string _defaultUILocale = string.Empty;

        private readonly IQuatetroConfig _quatetroConfig;

        public Messages(IQuatetroConfig quatetroConfig)
        {
            _quatetroConfig = quatetroConfig;
            // The default locale comes from the "//startup//locale" configuration entry.
            _defaultUILocale = _quatetroConfig.getConfigValue("//startup//locale");
        }

        public void ChangeDefaultLocale(string locale)
        {
            // Affects only later calls that pass no locale or a blank one.
            _defaultUILocale = locale;
        }

        /// <summary>
        /// read application translation message
        /// </summary>
        /// <param name="id"></param>
        /// <param name="uiLocale"></param>
        /// <returns></returns>
        public string GetText(string id, string uiLocale = null)
        {
            // Null, empty or whitespace-only locales all fall back to the current default.
            if (string.IsNullOrWhiteSpace(uiLocale))
                uiLocale = _defaultUILocale;
            return Translations.GetText(id, uiLocale);
        }

        /// <summary>
        ///     application error messages,console output
        /// </summary>
        /// <param name="strToFind"></param>
        /// <returns></returns>
        public string getMessage(string strToFind)
        {
            return GetText(strToFind);
        }

        /// <summary>
        ///     application error messages,console output
        /// </summary>
        /// <param name="strToFind"></param>
        /// <param name="uiLocale"></param>
        /// <returns></returns>
        public string getMessage(string strToFind, string uiLocale)
        {
            return GetText(strToFind, uiLocale);
        }

        /// <summary>
        /// Takes exactly the same path as getMessage(string), using the default locale.
        /// </summary>
        public string getMessageNoFault(string strToFind)
        {
            return GetText(strToFind);
        }

        /// <summary>
        ///     Convert Command keywords to hypertext controls
        /// </summary>
        /// <param name="strToFind"></param>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public string getMessage(string strToFind, CommandNames commandName)
        {
            _stringContainingLinks = GetText(strToFind);
            // Text containing ":Msg not found" is returned without any link rewriting.
            if (!_stringContainingLinks.Contains(":Msg not found"))
            {
                var commandDisplayName = string.Empty;
                var commandParameter = string.Empty;
                // Only Main sets a parameter, so only Main takes the two-binding branch below.
                switch (commandName)
                {
                    case CommandNames.Main:
                        commandDisplayName = "MainPlayVideoCommand";
                        commandParameter = "AlchemyVideoURL";
                        break;
                    case CommandNames.Report:
                        commandDisplayName = "ReportsGetReportCommand";
                        break;
                    case CommandNames.DateRange:
                        commandDisplayName = "ReportsGetDateRangeViewCommand";
                        break;
                    case CommandNames.DownloadZip:
                        commandDisplayName = "DownloadZipRecordsCommand";
                        break;
                    case CommandNames.AutoViewLink:
                        commandDisplayName = "ChangeAutoCourseDownloadsViewCommand";
                        break;
                }

                // Captures the inner text of each anchor element as the "keywords" group; lazy
                // matching stops at the first closing tag.
                _regex = new Regex("<a.*?>(?<keywords>[^<]+[.]*?)</a>",
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);
                if (!string.IsNullOrEmpty(commandParameter))
                {
                    // Matches are taken from the text as it was before any replacement, so
                    // rewriting the string does not change which matches are visited.
                    foreach (Match match in _regex.Matches(_stringContainingLinks))
                    {
                        // Anchors that already carry an href are left alone.
                        if (match.Value.Contains("href")) continue;
                        var hrefText = match.Groups["keywords"].Value;
                        // Example: "<a>Play</a>" becomes "<a href='{Binding
                        // Path=MainPlayVideoCommand}#{Binding Path=DataContext.AlchemyVideoURL,
                        // RelativeSource=...}' >Play</a>", joining the command and the ancestor
                        // ItemsControl's URL with '#'.
                        var linkedText = @"<a href='{Binding Path=" + commandDisplayName +
                                @"}#{Binding Path=DataContext." + commandParameter +
                                @", RelativeSource={RelativeSource FindAncestor, AncestorType={x:Type ItemsControl}}}' >" +
                                hrefText +
                                @"</a>";
                        // Replace rewrites every identical occurrence of the matched anchor, not
                        // just this one.
                        _stringContainingLinks = _stringContainingLinks.Replace(match.Value, linkedText);
                    }
                }
                else
                {
                    foreach (Match match in _regex.Matches(_stringContainingLinks))
                    {
                        if (match.Value.Contains("href")) continue;
                        var hrefText = match.Groups["keywords"].Value;
                        // Example with Report: "<a>Open</a>" becomes "<a href='{Binding
                        // Path=ReportsGetReportCommand}' >Open</a>".
                        var linkedText = @"<a href='{Binding Path=" + commandDisplayName + @"}' >" + hrefText + @"</a>";
                        _stringContainingLinks = _stringContainingLinks.Replace(match.Value, linkedText);
                    }
                }
            }


            return _stringContainingLinks;
        }
    }
}
