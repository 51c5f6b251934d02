/*
 * Rebuilds the local learning-plan tables from REST API plans and reads the still-valid ones back
 * for display. SaveToDb reads the current non-expired plans through GetLearningPlansNotExpired,
 * clears the repository, then re-adds every incoming plan with its translations and requirements,
 * keeping each plan's stored self-service flag. GetLearningPlansNotExpired drops plans past their
 * end date plus grace period, swaps in the UI-locale name and sorts by it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Alchemy.RestApi.Models;
using LearningPlan = Alchemy.Player.Domain.LearningPlan;
using Alchemy.RestApi.Interfaces;


namespace BriraTix.Course.Model
{
    public class DbLearningPlans : ObservableObject, IDbLearningPlans
    {
        private readonly ICustomLogger _customLogger;
        private readonly ILearningPlanRepository _learningPlanRepository;
        private readonly IQuatetroConfig _quatetroConfig;

        public DbLearningPlans(IQuatetroConfig quatetroConfig, ILearningPlanRepository learningPlanRepository, ICustomLogger customLogger)
        {
            _learningPlanRepository = learningPlanRepository;
            _quatetroConfig = quatetroConfig;
            _customLogger = customLogger;
        }

        /// <summary>
        /// Saves learning plans from rest api to the database – updates and deletes all outdated from the database
        /// </summary>
        public void SaveToDb(IEnumerable<ILearningPlan> learningPlansFromRestApi, bool selectAllLearningPlans)
        {
            try
            {
                // Read before the delete below, because these rows are the only source of the
                // self-service flags to carry over; plans already expired in the database are not
                // in this list, so they come back with a flag of 0.
                var learningPlansInDb = GetLearningPlansNotExpired();
                
                _learningPlanRepository.DeleteAllIncludeRequirementsAndTranslations(); // have to delete everything from DB, because if learning plan flips from Still valid to expired then there is no other way to delete it  
                var learningplans = new List<LearningPlan>();

                foreach (var learningPlanFromRestApi in learningPlansFromRestApi)
                {
                    var display_In_SelfService = (long?)0;

                    var learningPlanInDb = learningPlansInDb.FirstOrDefault(lp => lp.LearningPlanID == learningPlanFromRestApi.id);

                    if (learningPlanInDb != null)
                        display_In_SelfService = learningPlanInDb.Display_In_SelfService;

                    // When selectAllLearningPlans is true every plan gets a self-service flag of
                    // 1, overriding the stored value; the dates stay null when fixed_rules or the
                    // date is missing, and GetLearningPlansNotExpired treats a blank EndDate as
                    // never expiring.
                    var learningplan = new LearningPlan
                    {
                        LearningPlanID = learningPlanFromRestApi.id,
                        Code = learningPlanFromRestApi.code,
                        Name = learningPlanFromRestApi.name,
                        StartDate = learningPlanFromRestApi.fixed_rules?.start_date?.ToString(),
                        EndDate = learningPlanFromRestApi.fixed_rules?.end_date?.ToString(),
                        IsCompanySpecific = Convert.ToInt32(learningPlanFromRestApi.company_specific),
                        Display_In_SelfService = selectAllLearningPlans == true ? 1 : display_In_SelfService,
                        GracePeriodDays = learningPlanFromRestApi.grace_period_days
                    };

                    foreach (Translation translatedName in learningPlanFromRestApi.translated_names)
                    {
                        var translatedLearningPlan = new TranslatedLearningPlans()
                        {
                            Name = translatedName.name,
                            Locale = translatedName.locale,
                            LearningPlanID = learningPlanFromRestApi.id
                        };
                        learningplan.TranslatedLearningPlans.Add(translatedLearningPlan);
                    }
                    // Each requirement's ParentID comes from its details id, and the ids are
                    // converted to 64-bit numbers for the requirement table.
                    foreach (var requirement in learningPlanFromRestApi.requirements)
                    {
                            var learningPlanRequirement = new LearningPlanRequirements
                            {
                                LearningPlanRequirementID = Convert.ToInt64(requirement.id),
                                LearningPlanID = Convert.ToInt64(learningPlanFromRestApi.id),
                                Type = requirement.type,
                                Name = requirement.name,
                                ParentID = Convert.ToInt64(requirement.details.id),
                                Priority = Convert.ToInt32(requirement.priority)
                            };
                        
                        learningplan.LearningPlanRequirements.Add(learningPlanRequirement);
                    }
                    learningplans.Add(learningplan);
                }
                // Every plan is added in this one call; if anything throws before it, the tables
                // stay empty after the delete above, and the catch logs and rethrows.
                _learningPlanRepository.AddLearningPlansIncludeRequirementsAndTranslations(learningplans);
            }

            catch (Exception e)
            {
                // Failures are logged and passed on, so callers can tell the refresh failed.
                _customLogger.LogException(e);
                throw;
            }

        }

        public ObservableCollection<LearningPlan> GetLearningPlansNotExpired()
        {
            var learningPlans = new ObservableCollection<LearningPlan>();

            var learningPlansFromDb = _learningPlanRepository.GetAllLearningPlansIncludeRequirementsAndTranslations();

            string uiLocale = _quatetroConfig.getConfigValue("//startup//locale");

            foreach (var learningPlanFromDb in learningPlansFromDb.ToList())
            {
                // A failed parse leaves endDate at DateTime.MinValue, so a non-blank but
                // unreadable EndDate counts as expired in the next check.
                DateTime.TryParse(learningPlanFromDb.EndDate, out var endDate);

                // A blank EndDate never expires; otherwise the plan is dropped once end date plus
                // grace days is not after now, e.g. an end date 10 days ago with 14 grace days
                // keeps it for 4 more days, and a null grace period counts as 0.
                if (!string.IsNullOrWhiteSpace(learningPlanFromDb.EndDate) && endDate.AddDays(learningPlanFromDb.GracePeriodDays ?? 0) <= DateTime.Now) 
                    continue;

                // The locale match is exact string equality; with several matches the first one's
                // name is used, and with none the stored Name is kept.
                var translatedLearningPlan = learningPlanFromDb.TranslatedLearningPlans.Where(translation => translation.Locale == uiLocale).ToList();

                if (translatedLearningPlan.Any())
                    learningPlanFromDb.Name = translatedLearningPlan.First().Name;

                learningPlans.Add(learningPlanFromDb);
            }

            // Sorting happens after the translated names are set, so the order follows the names
            // the user sees.
            return learningPlans
                .OrderBy(o => o.Name)
                .ToList()
                .ToObservableCollection();
        }

        /// <summary>
        /// Calls the repository once per entry, keyed by learning plan id, so an empty dictionary
        /// changes nothing.
        /// </summary>
        public void UpdateLearningPlansSelfService(IDictionary<long, bool> learningPlans)
        {
            foreach (var learningPlan in learningPlans)
            {
                var learningPlanId = learningPlan.Key;
                var newValue = learningPlan.Value;

                _learningPlanRepository.UpdateDisplayInSelfService(learningPlanId, newValue);
            }
        }
    }
}
