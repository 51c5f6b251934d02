/*
 * Reads and writes parent records and their per-locale translated names through Dapper, and each
 * public method opens and disposes its own connection from the injected provider. The bulk read
 * loads parents, translations and courses in one batch, then attaches each parent's translations
 * and courses in memory. A name lookup returns either a translated parent name or the course's own
 * name, depending on whether the course is company-specific. Saving inserts each parent followed
 * by its translations on one transaction, so a failure in any insert rolls back the whole batch.
 * Lookup errors are logged and swallowed, while save errors are logged and rethrown.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using Dapper;
using Prism.Ioc;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper;

public class ParentRepository : IParentRepository
{
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;
    private readonly ICustomLogger _customLogger;
    /// <summary>
    /// Used only in the constructor, to resolve the logger.
    /// </summary>
    private readonly IContainerProvider _containerProvider;

    public ParentRepository(IDatabaseConnectionProvider databaseConnectionProvider, IContainerProvider containerProvider)
    {
        _databaseConnectionProvider = databaseConnectionProvider;
        _containerProvider = containerProvider;
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
    }

    /// <summary>
    /// The statement names only Parent, so translated rows are cleared separately by
    /// DeleteAllTranslatedParents.
    /// </summary>
    public void DeleteAllParents()
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        connection.Execute("DELETE FROM Parent;");
    }

    public void DeleteAllTranslatedParents()
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        connection.Execute("delete from TranslatedParents;");
    }

    public IEnumerable<Parent>? GetAllParentsIncludeCourses()
    {
        IEnumerable<Parent>? output;
        IEnumerable<TranslatedParents>? translatedParents;
        IEnumerable<Course>? courses;
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            var multipleQueries = @"select * from Parent;
                      select * from TranslatedParents;
                      select * from Course;";

            // The grid must be read in the same order as the three selects in the batch, and each
            // set is buffered with ToList before the connection is disposed.
            using var multi = connection.QueryMultiple(multipleQueries);
            output = multi.Read<Parent>().ToList();
            translatedParents = multi.Read<TranslatedParents>().ToList();
            courses = multi.Read<Course>().ToList();
        }

        if (output != null && translatedParents != null)
        {
            foreach (var parent in output)
            {
                // Matching is a linear scan per parent, so 10 parents and 40 translations cost 400
                // comparisons, and courses are matched the same way. A parent with no matching
                // translations gets an empty list.
                var translatedParentsList = from t in translatedParents where parent.ParentID == t.ParentID select t;
                parent.TranslatedParents = translatedParentsList?.ToList() ?? Enumerable.Empty<TranslatedParents>().ToList();

                // A parent with no courses gets an empty list rather than null.
                parent.Courses = courses.Where(c => c.ParentID == parent.ParentID).ToList();
            }
        }

        return output;
    }

    /// <summary>
    /// The left join keeps the row when no translation exists for playerLocale, leaving
    /// TranslatedName null instead of dropping the course.
    /// </summary>
    public string GetTranslatedParentName(string playerLocale, string courseID)
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        try
        {
            string sqlTranslatedParentName = @"select c.Name as CourseName, p.ParentName, tp.Name as TranslatedName, c.IsCompanySpecific
                from Course as c 
                    join Parent as p on c.ParentID = p.ParentID 
                left join TranslatedParents as tp on tp.ParentID = p.ParentID and tp.Locale = @playerLocale
                where c.CourseID = @courseID";

            // QuerySingleOrDefault throws when more than one row matches, for example two
            // translations for the same locale, and the catch below turns that into an empty
            // string.
            var query = connection.QuerySingleOrDefault<TranslatedParentQueryHelper>(sqlTranslatedParentName, new { playerLocale, courseID });
            if (query != null)
            {
                // For a course that is not company-specific and has no "fr-FR" translation,
                // TranslatedName is null, so ParentName is returned. For a company-specific
                // course, the course's own name is returned, or an empty string if it is null.
                return !query.IsCompanySpecific ?
                          query.TranslatedName ?? query.ParentName :
                          query.CourseName ?? string.Empty;
            }
        }
        catch (Exception ex)
        {
            // After logging, control falls through to return an empty string, the same result as
            // an unknown course ID.
            _customLogger.Log(ex.Message, Category.Exception, Priority.Low, GetType());
        }

        return string.Empty;
    }

    public void SaveParents(IEnumerable<Parent> parents)
    {
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // The connection is opened explicitly because BeginTransaction needs an open
            // connection.
            connection.Open();
            using var transaction = connection.BeginTransaction();
            try
            {
                foreach (var parent in parents)
                {
                    SaveParentUsingTransaction(parent, connection, transaction);
                    // Each parent's translations are inserted right after the parent itself, on
                    // the same transaction.
                    foreach (var translated in parent.TranslatedParents)
                    {
                        SaveTranslatedParentsUsingTransaction(translated, parent, connection, transaction);
                    }
                }
                transaction.Commit();
            }
            catch (System.Exception ex)
            {
                _customLogger.Log(ex.Message, Category.Exception, Priority.Low, GetType());
                transaction.Rollback();
                _customLogger.Log("Transection Rollback", Category.Exception, Priority.Low);
                // Rethrown after rollback so callers see the failure, and no parent from this
                // batch is kept.
                throw;
            }
        }
    }

    private void SaveParentUsingTransaction(Parent parent, IDbConnection connection, IDbTransaction transaction)
    {
        try
        {
            var sql = @"insert into Parent (ParentID, ParentCode, ParentName, IsCompanySpecific) values(@ParentID, @ParentCode, @ParentName, @IsCompanySpecific);";

            connection.Execute(sql, new { parent.ParentID, parent.ParentCode, parent.ParentName, parent.IsCompanySpecific }, transaction);
        }
        catch (Exception ex)
        {
            // Errors are logged and rethrown here, so one failed insert aborts the batch and
            // reaches the rollback in SaveParents.
            _customLogger.Log(ex.Message, Category.Exception, Priority.Low, GetType());
            throw;
        }
    }

    private void SaveTranslatedParentsUsingTransaction(TranslatedParents translatedParent, Parent parent, IDbConnection connection, IDbTransaction transaction)
    {
        try
        {
            var sql = @"insert into TranslatedParents (ParentID, Locale, Name) values(@ParentID, @Locale, @Name);";

            // ParentID is taken from the owning parent object, so any ParentID value stored on the
            // translation itself is not used.
            connection.Execute(sql, new { parent.ParentID, translatedParent.Locale, translatedParent.Name }, transaction);
        }
        catch (Exception ex)
        {
            _customLogger.Log(ex.Message, Category.Exception, Priority.Low, GetType());
            throw;
        }
    }

    /// <summary>
    /// Receives the single row from GetTranslatedParentName, and Dapper fills these fields by the
    /// column aliases in that query.
    /// </summary>
    private class TranslatedParentQueryHelper
    {
        public string CourseName;
        public string ParentName;
        public string TranslatedName;
        public bool IsCompanySpecific;
    }
}
