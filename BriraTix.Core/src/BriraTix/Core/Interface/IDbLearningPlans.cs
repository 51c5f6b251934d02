/*
 * Declares persistence for learning plans: saving a REST API batch with an option to select them
 * all, reading only plans that have not expired, and updating self-service flags keyed by a long
 * id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alchemy.Player.Domain;
using Alchemy.RestApi.Interfaces;

namespace BriraTix.Core.Interface
{
    public interface IDbLearningPlans
    {
        void SaveToDb(IEnumerable<ILearningPlan> learningPlans, bool selectAllLearningPlans);
        ObservableCollection<LearningPlan> GetLearningPlansNotExpired();
        void UpdateLearningPlansSelfService(IDictionary<long, bool> learningPlans);
    }
}
