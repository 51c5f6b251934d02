using System;
using System.Collections.Generic;
using System.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Adds up the durations of the courses a kiosk user has chosen. A course duration is given per
    /// locale in its stored form (see TryParseDuration); the first one is counted.
    /// </summary>
    public class TimeFormatHelper
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _messages;
        private TimeSpan _estimatedTime = TimeSpan.Zero;

        public TimeFormatHelper(ICustomLogger customLogger, IMessages messages)
        {
            _customLogger = customLogger;
            _messages = messages;
        }

        public void AddEstimatedTime(IDictionary<string, string> courseDuration)
        {
            _estimatedTime += ParseDuration(courseDuration);
        }

        /// <summary>
        /// The total never goes below zero.
        /// </summary>
        public void SubstractEstimatedTime(IDictionary<string, string> courseDuration)
        {
            _estimatedTime -= ParseDuration(courseDuration);
            if (_estimatedTime < TimeSpan.Zero)
            {
                _estimatedTime = TimeSpan.Zero;
            }
        }

        public void ResetEstimatedTime()
        {
            _estimatedTime = TimeSpan.Zero;
        }

        /// <summary>
        /// The total as hours, minutes and seconds, for example "1:05:00"; hours are not wrapped at 24.
        /// </summary>
        public string GetEstimatedTime()
        {
            return $"{(int)_estimatedTime.TotalHours}:{_estimatedTime.Minutes:00}:{_estimatedTime.Seconds:00}";
        }

        private TimeSpan ParseDuration(IDictionary<string, string> courseDuration)
        {
            var duration = courseDuration?.Values.FirstOrDefault(d => !string.IsNullOrWhiteSpace(d));
            if (duration == null)
            {
                return TimeSpan.Zero;
            }

            if (TryParseDuration(duration, out var time))
            {
                return time;
            }

            _customLogger?.Log("Course duration not understood: " + duration, Category.Warn, Priority.Low, GetType());
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Reads a course duration as the player keeps it: the course list download stores the
        /// course's estimated minutes and the library menu puts ":00" seconds after them, so
        /// "30:00" is 30 minutes and "7.5:00" seven and a half.
        /// </summary>
        public static bool TryParseDuration(string duration, out TimeSpan time)
        {
            time = TimeSpan.Zero;
            var parts = duration?.Split(':');
            if (parts == null || parts.Length != 2 ||
                !double.TryParse(parts[0], out var minutes) || !int.TryParse(parts[1], out var seconds))
            {
                return false;
            }

            time = TimeSpan.FromMinutes(minutes) + TimeSpan.FromSeconds(seconds);
            return true;
        }
    }
}
