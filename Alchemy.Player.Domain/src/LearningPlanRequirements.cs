/*
 * One requirement of a learning plan, with a Type, Name and Priority, which may point to a Parent
 * by ParentID; both keys are nullable.
 */
namespace Alchemy.Player.Domain
{
    public class LearningPlanRequirements
    {
        public long LearningPlanRequirementID { get; set; }
        public long? LearningPlanID { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public long? ParentID { get; set; }
        public int? Priority { get; set; }

        public virtual LearningPlan LearningPlan { get; set; }
        public virtual Parent Parent { get; set; }
    }
}
