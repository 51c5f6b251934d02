using System;
using System.Globalization;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Shows stored dates in the player's language (the startup locale of the configuration).
    /// </summary>
    public static class DisplayLocalizedDates
    {
        public const string LocaleKey = "//startup//locale";

        /// <summary>
        /// Reads the date in the current culture (or the invariant one) and writes it as the
        /// locale's short date, with its short time when showTime is set. Text that is no date is
        /// returned as it is.
        /// </summary>
        public static string GenericDisplayDate(string date, IQuatetroConfig quatetroConfig, bool showTime)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return date ?? string.Empty;
            }

            if (!DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed) &&
                !DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return date;
            }

            return parsed.ToString(showTime ? "g" : "d", GetCulture(quatetroConfig?.getConfigValue(LocaleKey)));
        }

        private static CultureInfo GetCulture(string locale)
        {
            if (!string.IsNullOrWhiteSpace(locale))
            {
                try
                {
                    return CultureInfo.GetCultureInfo(locale);
                }
                catch (CultureNotFoundException)
                {
                    // fall back to the current culture
                }
            }

            return CultureInfo.CurrentCulture;
        }
    }
}
