/*
 * Pairs one Course with a list of Subscription records; RestUser deserializes active-course
 * responses into a list of these.
 */
using Alchemy.RestApi.Interfaces;
using System.Collections.Generic;

namespace Alchemy.RestApi.Models
{
    public sealed class ActiveCourse : IActiveCourse
    {
        public Course course { get; set; }
        public List<Subscription> subscription { get; set; }
    }
}
