using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Kiosk.Model
{
    /// <summary>
    /// Keeps the estimated time of the chosen courses. A course lasts between the shortest and the
    /// longest of its locale durations ("h:mm:ss"), so the estimate is a range.
    /// </summary>
    public class TimeFormatHelper
    {
        private readonly ICustomLogger _customLogger;
        private TimeSpan _minimum;
        private TimeSpan _maximum;

        public TimeFormatHelper(ICustomLogger customLogger, IMessages messages)
        {
            _customLogger = customLogger;
        }

        public void AddEstimatedTime(IDictionary<string, string> courseDurations)
        {
            Change(courseDurations, 1);
        }

        public void SubstractEstimatedTime(IDictionary<string, string> courseDurations)
        {
            Change(courseDurations, -1);
        }

        public void ResetEstimatedTime()
        {
            _minimum = TimeSpan.Zero;
            _maximum = TimeSpan.Zero;
        }

        /// <summary>
        /// "1:30:00" when every chosen course has one duration, else "1:30:00 - 2:00:00".
        /// </summary>
        public string GetEstimatedTime()
        {
            return _minimum == _maximum ? Format(_minimum) : $"{Format(_minimum)} - {Format(_maximum)}";
        }

        private void Change(IDictionary<string, string> courseDurations, int sign)
        {
            if (courseDurations == null || courseDurations.Count == 0)
            {
                return;
            }

            var durations = courseDurations.Values.Select(Parse).ToList();
            _minimum += sign * durations.Min();
            _maximum += sign * durations.Max();
            // Taking off more than was added leaves no negative estimate.
            if (_minimum < TimeSpan.Zero || _maximum < TimeSpan.Zero)
            {
                ResetEstimatedTime();
            }
        }

        private TimeSpan Parse(string duration)
        {
            if (TimeSpan.TryParse(duration, CultureInfo.InvariantCulture, out var time))
            {
                return time;
            }

            _customLogger.Log($"Course duration '{duration}' is not a time; it counts as zero.", Category.Warn, Priority.Low);
            return TimeSpan.Zero;
        }

        private static string Format(TimeSpan time)
        {
            return $"{(int)time.TotalHours}:{time.Minutes:00}:{time.Seconds:00}";
        }
    }
}
