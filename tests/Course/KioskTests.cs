using System.Collections.Generic;
using BriraTix.Core.Infrastructure;
using BriraTix.Tests.Core;
using Xunit;

namespace BriraTix.Tests.CourseLibrary
{
    /// <summary>The kiosk's estimated time of the chosen activities, as the my-activities screen keeps it.</summary>
    public sealed class KioskTests
    {
        /// <summary>A course's duration as the player keeps it: the estimated minutes the course list download
        /// stores, with the ":00" seconds the library menu puts after them.</summary>
        private static Dictionary<string, string> Duration(double minutes) => new() { ["en-US"] = minutes + ":00" };

        [Fact]
        public void The_estimated_time_adds_and_takes_off_course_durations_and_never_goes_below_zero()
        {
            var helper = new TimeFormatHelper(new RecordingLogger(), null);
            helper.AddEstimatedTime(Duration(30));
            helper.AddEstimatedTime(Duration(15));
            helper.AddEstimatedTime(Duration(1500));
            Assert.Equal("25:45:00", helper.GetEstimatedTime());

            helper.SubstractEstimatedTime(Duration(1500));
            Assert.Equal("0:45:00", helper.GetEstimatedTime());

            helper.SubstractEstimatedTime(Duration(60));
            Assert.Equal("0:00:00", helper.GetEstimatedTime());

            helper.AddEstimatedTime(new Dictionary<string, string> { ["en-US"] = "soon" });
            helper.AddEstimatedTime(null);
            Assert.Equal("0:00:00", helper.GetEstimatedTime());
        }
    }
}
