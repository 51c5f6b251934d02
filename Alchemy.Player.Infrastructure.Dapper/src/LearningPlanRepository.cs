/*
 * Reads, replaces and updates learning plans together with their requirement and translation rows,
 * using Dapper directly on connections from the provider. Reading loads all three tables in one
 * round trip and attaches children to each plan in memory by LearningPlanID. Bulk saving runs in
 * one transaction: each plan row is inserted, then its requirements, then its translations. Any
 * failure there rolls back every plan of the call. Deleting clears all three tables and logs
 * errors rather than rethrowing them. The logger is taken from the container once, when the
 * repository is constructed.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using Dapper;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Alchemy.Player.Infrastructure.Dapper;

public class LearningPlanRepository : ILearningPlanRepository
{
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;
    private readonly ICustomLogger _customLogger;
    private readonly IContainerProvider _containerProvider;

    public LearningPlanRepository(IDatabaseConnectionProvider databaseConnectionProvider, IContainerProvider containerProvider)
    {
        _databaseConnectionProvider = databaseConnectionProvider;
        _containerProvider = containerProvider;
        _customLogger = containerProvider.Resolve<ICustomLogger>();
    }

    public IEnumerable<LearningPlan> GetAllLearningPlansIncludeRequirementsAndTranslations()
    {
        var learningPlans = new List<LearningPlan>();

        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // Dapper opens the closed connection for this call. The three result sets must be read
            // in the same order as the SELECT statements, and the Read calls below follow that
            // order.
            using (var result = connection.QueryMultiple(@"
                    select * from LearningPlan;
                    select * from LearningPlanRequirements;
                    select * from TranslatedLearningPlans;"))
            {
                // Read buffers each result set into memory by default, so the filters inside the
                // loop can enumerate the requirement and translation lists again for every plan.
                var learningPlanList = result.Read<LearningPlan>();
                var learningPlanRequirementList = result.Read<LearningPlanRequirements>();
                var translatedLearningPlanList = result.Read<TranslatedLearningPlans>();

                foreach (var learningPlan in learningPlanList)
                {
                    // Each plan scans the full child lists. For example, a plan with
                    // LearningPlanID 5 gets only the requirements and translations whose
                    // LearningPlanID is 5, and a plan with no matches gets empty lists. Children
                    // whose LearningPlanID matches no plan are left out of the result.
                    learningPlan.LearningPlanRequirements = learningPlanRequirementList.Where(r => r.LearningPlanID == learningPlan.LearningPlanID).ToList();
                    learningPlan.TranslatedLearningPlans = translatedLearningPlanList.Where(t => t.LearningPlanID == learningPlan.LearningPlanID).ToList();

                    learningPlans.Add(learningPlan);
                }
            }
        }

        return learningPlans;
    }

    public void DeleteAllIncludeRequirementsAndTranslations()
    {
        try
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // Requirement and translation rows are deleted before plan rows, with all three
                // statements sent in one Execute call.
                connection.Execute(
                    @"
                    delete from LearningPlanRequirements;
                    delete from TranslatedLearningPlans;
                    delete from LearningPlan;");
            }
        }
        catch (Exception e)
        {
            // The error is logged and not rethrown, so the caller cannot tell whether the tables
            // were cleared. No transaction wraps the three deletes, so those that completed before
            // the failure stay deleted.
            _customLogger.Log(e.Message, Category.Exception, Priority.High, GetType());
        }
    }

    public void UpdateDisplayInSelfService(long id, bool isSelfService)
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // An id that matches no plan updates zero rows and raises no error, and the affected
            // count is discarded. The bool is bound as a parameter for the integer column.
            connection.Execute(
                @"update LearningPlan set Display_In_SelfService = @DisplayInSelfService where LearningPlanID = @LearningPlanId;",
                new { LearningPlanId = id, DisplayInSelfService = isSelfService });
        }
    }

    /// <summary>
    /// Opens the connection explicitly, because BeginTransaction needs an open connection. An empty
    /// sequence commits without inserting anything. A null requirement or translation list on any
    /// plan throws, which rolls back every plan saved so far in this call.
    /// </summary>
    public void AddLearningPlansIncludeRequirementsAndTranslations(IEnumerable<LearningPlan> learningPlans)
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    foreach (var lp in learningPlans)
                    {
                        SaveLearningPlanUsingTransaction(lp, connection, transaction);

                        foreach (var req in lp.LearningPlanRequirements)
                        {
                            // Children are saved with their own LearningPlanID values, not with
                            // lp.LearningPlanID. A child whose id differs from its parent's is
                            // therefore attached to that other plan when the plans are read back.
                            SaveRequirementUsingTransaction(req, connection, transaction);
                        }

                        foreach (var tran in lp.TranslatedLearningPlans)
                        {
                            SaveTranslationUsingTransaction(tran, connection, transaction);
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // After this log entry, Rollback undoes everything inserted in this call. The
                    // bare throw then passes the original exception on with its stack trace, so
                    // the error is usually logged twice: once by the helper that raised it and
                    // once here.
                    _customLogger.Log(e.Message, Category.Exception, Priority.High, GetType());
                    transaction.Rollback();
                    _customLogger.Log("Transection Rollback", Category.Exception, Priority.High);
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Inserts with the caller's LearningPlanID, so a duplicate id raises a key conflict. That
    /// error is logged here and rethrown, so it reaches the outer rollback.
    /// </summary>
    private void SaveLearningPlanUsingTransaction(LearningPlan learningPlan, IDbConnection connection, IDbTransaction transaction)
    {
        try
        {
            // Passing transaction makes the insert join the open transaction, so the outer
            // rollback undoes it.
            connection.Execute(
                                @"insert into LearningPlan (LearningPlanID, Code, Name, StartDate, EndDate, IsCompanySpecific, Display_In_SelfService, GracePeriodDays) values (@LearningPlanID, @Code, @Name, @StartDate, @EndDate, @IsCompanySpecific, @Display_In_SelfService, @GracePeriodDays);",
                                new
                                {
                                    learningPlan.LearningPlanID,
                                    learningPlan.Code,
                                    learningPlan.Name,
                                    learningPlan.StartDate,
                                    learningPlan.EndDate,
                                    learningPlan.IsCompanySpecific,
                                    learningPlan.Display_In_SelfService,
                                    learningPlan.GracePeriodDays
                                }, transaction);
        }
        catch (Exception e)
        {
            _customLogger.Log(e.Message, Category.Exception, Priority.High, GetType());
            throw;
        }
    }

    /// <summary>
    /// No requirement id is passed, so SQLite assigns one. Any insert error is logged and
    /// rethrown, so the enclosing transaction rolls back.
    /// </summary>
    private void SaveRequirementUsingTransaction(LearningPlanRequirements requirement, IDbConnection connection, IDbTransaction transaction)
    {
        try
        {
            connection.Execute(
                                @"insert into LearningPlanRequirements (LearningPlanID, Type, Name, ParentID, Priority) values (@LearningPlanID, @Type, @Name, @ParentID, @Priority);",
                                new
                                {
                                    requirement.LearningPlanID,
                                    requirement.Type,
                                    requirement.Name,
                                    requirement.ParentID,
                                    requirement.Priority
                                }, transaction);
        }
        catch (Exception e)
        {
            _customLogger.Log(e.Message, Category.Exception, Priority.High, GetType());
            throw;
        }
    }

    /// <summary>
    /// The Id comes from AUTOINCREMENT. Locale and Name are NOT NULL, so a null value fails here,
    /// and that failure is logged and rethrown.
    /// </summary>
    private void SaveTranslationUsingTransaction(TranslatedLearningPlans translation, IDbConnection connection, IDbTransaction transaction)
    {
        try
        {
            connection.Execute(
                                @"insert into TranslatedLearningPlans (LearningPlanID, Locale, Name) values (@LearningPlanID, @Locale, @Name);",
                                new
                                {
                                    translation.LearningPlanID,
                                    translation.Locale,
                                    translation.Name
                                }, transaction);
        }
        catch (Exception e)
        {
            _customLogger.Log(e.Message, Category.Exception, Priority.High, GetType());
            throw;
        }
    }
}
