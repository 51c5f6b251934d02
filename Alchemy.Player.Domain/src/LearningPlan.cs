/*
 * Describes a learning plan by code and name, with start and end dates held as strings, an
 * optional grace period in days, and flags stored as nullable longs. Its requirements and
 * per-locale names sit in two HashSets that the constructor creates empty.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class LearningPlan
    {
        public LearningPlan()
        {
            LearningPlanRequirements = new HashSet<LearningPlanRequirements>();
            TranslatedLearningPlans = new HashSet<TranslatedLearningPlans>();
        }

        public long LearningPlanID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public long? IsCompanySpecific { get; set; }
        /// <summary>
        /// A long? here, while ILearningPlanRepository.UpdateDisplayInSelfService takes a bool.
        /// </summary>
        public long? Display_In_SelfService { get; set; }
        public int? GracePeriodDays { get; set; }

        public virtual ICollection<LearningPlanRequirements> LearningPlanRequirements { get; set; }
        public virtual ICollection<TranslatedLearningPlans> TranslatedLearningPlans { get; set; }
    }
}
