/*
 * Links a user to a learning plan and a group, with a status string, a nullable percent complete
 * and nullable start, due, completion and audit dates. Unlike the other models here it is not
 * sealed and implements no interface.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;
using System;

namespace Alchemy.RestApi.Models
{
    public class Subscription
    {
        public int id { get; set; }

        public User user { get; set; }

        public LearningPlan learning_plan { get; set; }

        public Group group { get; set; }

        public string status { get; set; }

        public double? percent_complete { get; set; }

        public DateTime? start_date { get; set; }

        public DateTime? due_date { get; set; }

        public DateTime? created_at { get; set; }

        public DateTime? modified_at { get; set; }

        public DateTime? completion_date { get; set; }
    }
}
