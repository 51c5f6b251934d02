/*
 * Loads and replaces learning plans together with their requirements and translations as whole
 * sets; UpdateDisplayInSelfService takes a bool though LearningPlan stores a long?.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface ILearningPlanRepository
    {
        IEnumerable<LearningPlan> GetAllLearningPlansIncludeRequirementsAndTranslations();

        void UpdateDisplayInSelfService(long id, bool isSelfService);

        void DeleteAllIncludeRequirementsAndTranslations();

        void AddLearningPlansIncludeRequirementsAndTranslations(IEnumerable<LearningPlan> learningPlans);
    }
}
