using System.Collections.Generic;
using BriraTix.Core.Infrastructure;
using BriraTix.Tests.Core;
using Xunit;

namespace BriraTix.Tests.CourseLibrary
{
    /// <summary>The kiosk's estimated time of the chosen activities, as the my-activities screen keeps it.</summary>
    public sealed class KioskTests
    {
        private static Dictionary<string, string> Duration(string time) => new() { ["en-US"] = time };

        [Fact]
        public void The_estimated_time_adds_and_takes_off_course_durations_and_never_goes_below_zero()
        {
            var helper = new TimeFormatHelper(new RecordingLogger(), null);
            helper.AddEstimatedTime(Duration("1:30:00"));
            helper.AddEstimatedTime(Duration("0:45"));
            helper.AddEstimatedTime(Duration("23:00:00"));
            Assert.Equal("25:15:00", helper.GetEstimatedTime());

            helper.SubstractEstimatedTime(Duration("23:00:00"));
            Assert.Equal("2:15:00", helper.GetEstimatedTime());

            helper.SubstractEstimatedTime(Duration("5:00:00"));
            Assert.Equal("0:00:00", helper.GetEstimatedTime());

            helper.AddEstimatedTime(Duration("soon"));
            helper.AddEstimatedTime(null);
            Assert.Equal("0:00:00", helper.GetEstimatedTime());
        }
    }
}
