/*
 * A learning plan name in one locale, tied by a non-nullable LearningPlanID to its LearningPlan.
 */
namespace Alchemy.Player.Domain
{
    public class TranslatedLearningPlans
    {
        public long ID { get; set; }
        public long LearningPlanID { get; set; }
        public string Locale { get; set; }
        public string Name { get; set; }

        public virtual LearningPlan LearningPlan { get; set; }
    }
}
