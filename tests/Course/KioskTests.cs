using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Tests.Core;
using BriraTix.Tests.Webservice;
using Xunit;

namespace BriraTix.Tests.CourseLibrary
{
    /// <summary>The kiosk's my-activities screen: the estimated time of the chosen activities and the learner's assignments.</summary>
    [Collection("ContainerLocator")]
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

        [Fact]
        public async Task A_learners_assignments_are_fetched_from_the_server_by_their_student_number()
        {
            await using var player = await WebservicePlayer.StartAsync();
            player.Config.Values["//webservices//protocol"] = "https";
            player.Cloud.Write("users.json", "[{\"id\":41,\"user_id\":\"E099\"},{\"id\":42,\"user_id\":\"E100\"}]");
            player.Cloud.Write("active_courses.json", "{\"41\":[{\"course\":{\"code\":\"OTHER\"}}],\"42\":[{\"course\":{\"name\":\"Forklift\"," +
                "\"code\":\"UFRK-en-US\",\"parent\":{\"id\":3}},\"subscription\":[{\"due_date\":\"2030-06-30T00:00:00\"," +
                "\"learning_plan\":{\"id\":7,\"translated_names\":[{\"locale\":\"en-US\",\"name\":\"Warehouse safety\"}]}}]}]}");

            // As the screen asks: the configured account signs in, the learner is looked up by student number and
            // their active courses are read by the id the server gives them.
            var rest = player.Get<IRestUser>();
            var config = player.Get<IQuatetroConfig>();
            var client = rest.CreateRestClient(config.getConfigValue("//webservices//protocol"), config.getConfigValue("//webservices//rest_url"), null);
            Assert.True(rest.Login(client, config.getConfigValue("//webservices//userid"),
                player.Get<IAuthenticate>().DecodeRC4Hash(config.getConfigValue("//webservices//password")), out var token, out _, out _, out _));
            Assert.True(rest.GetUsersByUserId(client, token, "E100", out var users, out _, out _, out _));
            Assert.True(rest.GetUserActiveCourses(client, token, users.First().id, out var activeCourses, out _, out _, out _));

            var active = Assert.Single(activeCourses);
            var subscription = Assert.Single(active.subscription);
            Assert.Equal(("UFRK-en-US", 3), (active.course.code, active.course.parent.id));
            Assert.Equal((7, "Warehouse safety"), (subscription.learning_plan.id, subscription.learning_plan.translated_names.Single().name));
        }
    }
}
