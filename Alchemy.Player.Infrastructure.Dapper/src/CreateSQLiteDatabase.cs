/*
 * Creates the local SQLite database file on demand and fills it with its full schema.
 * CreateDatabaseIfNotExist checks only whether the file exists. When it does not, CreateDatabase
 * opens a connection from the injected provider, runs every statement returned by TableDefinitions
 * in list order, inserts one version row and commits. If any step throws, the transaction is
 * rolled back and the error is logged. Pooled SQLite connections are then cleared, the file is
 * deleted and the original exception is rethrown to the caller. The database path is rebuilt from
 * the registry's data location each time it is read.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using Microsoft.Data.Sqlite;

namespace Alchemy.Player.Infrastructure.Dapper;

public class CreateSQLiteDatabase : ICreateSQLiteDatabase
{
    private readonly ICustomLogger _customLogger;
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;

    /// <summary>
    /// Computed on every access and not cached, so the existence check and the cleanup delete each
    /// construct a new GetRegistry and read DataLocation at that moment.
    /// </summary>
    private string DatabaseName => Path.Combine(new GetRegistry(null).DataLocation, "quatetro.dbf");

    public CreateSQLiteDatabase(ICustomLogger customLogger, IDatabaseConnectionProvider databaseConnectionProvider)
    {
        _customLogger = customLogger;
        _databaseConnectionProvider = databaseConnectionProvider;
    }

    /// <summary>
    /// The decision rests only on whether the file is present. An existing file is left as it is,
    /// whatever it contains, and a missing one is built from scratch. Exceptions thrown by
    /// CreateDatabase reach the caller.
    /// </summary>
    public void CreateDatabaseIfNotExist()
    {
        var fileExist = File.Exists(DatabaseName);

        if (!fileExist)
        {
            CreateDatabase();
        }
    }

    /// <summary>
    /// Returns a new list of twenty CREATE TABLE statements on each call. None of them declares a
    /// FOREIGN KEY, so the list order puts no constraint on creation. None uses IF NOT EXISTS, so a
    /// table that already exists makes its statement fail and the whole creation roll back.
    /// </summary>
    private IList<string> TableDefinitions()
    {
        // SQLite reads the single-quoted names in these statements as identifiers. Columns
        // declared INTEGER PRIMARY KEY, such as StudentID or LearningPlanRequirementID, alias the
        // rowid and get a value when an insert omits them. AUTOINCREMENT also keeps those ids from
        // being reused after deletes. DownloadedCourses rejects a second row with the same
        // CourseID through its UNIQUE clause.
        IList<string> tableDefinitions = new List<string>
        {
            @"CREATE TABLE 'Answer' 
                        (
                            'AnswerID' INTEGER PRIMARY KEY AUTOINCREMENT,
                            'Number' INTEGER,
                            'QuestionID' TEXT,
                            'TestAnswer' TEXT
                        );",

            @"CREATE TABLE 'Course' 
                        (
                            'Type' TEXT,
                            'CourseID' TEXT PRIMARY KEY,
                            'Name' TEXT,
                            'Locales' TEXT,
                            'Duration' TEXT,
                            'PassingPercentage' TEXT,
                            'ReleaseNotes' TEXT,
                            'Version' TEXT,
                            'IsCompanySpecific' INTEGER,
                            'Category' TEXT,
                            'ParentID' INTEGER,
                            'Description' TEXT,
                            'Competencies' TEXT,
                            'Enabled' INTEGER
                        );",

            @"CREATE TABLE 'CourseCategories' 
                        (
                            'Id' INTEGER NOT NULL PRIMARY KEY,
                            'Name' TEXT NOT NULL,
                            'Order' INTEGER
                        );",

            @"CREATE TABLE 'CourseFiles' 
                        (
                            'Id' INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            'Name' TEXT,
                            'Size' TEXT,
                            'Hash' TEXT,
                            'UploadDate' TEXT,
                            'Url' TEXT,
                            'LaunchFile' TEXT,
                            'Type' TEXT,
                            'CourseID' TEXT NOT NULL
                        );",

            @"CREATE TABLE 'Course_Playlist' 
                        (
                            'Course_PlaylistID' INTEGER PRIMARY KEY AUTOINCREMENT,
                            'Name' TEXT,
                            'Display_In_SelfService' INTEGER
                        );",

            @"CREATE TABLE 'DownloadedCourses'
			            (
				            'Id' INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
				            'CourseID' TEXT NOT NULL,
				            'Name' TEXT,
				            'IsCompanySpecific' INTEGER,
				            'Type' TEXT,
				            UNIQUE(CourseID)
			            );",

            @"CREATE TABLE 'Facilitator' 
                        (
                            'StudentID' TEXT PRIMARY KEY,
                            'StudentNumber' TEXT
                        );",

            @"CREATE TABLE 'Is_In_Group' 
                        (
                            'Is_In_GroupID' INTEGER PRIMARY KEY AUTOINCREMENT,
                            'User_GroupID' INTEGER,
                            'StudentNumber' TEXT,
                            'UserRemote' TEXT
                        );",

            @"CREATE TABLE 'Is_In_Playlist' 
                        (
                            'Is_In_PlaylistID' INTEGER PRIMARY KEY AUTOINCREMENT,
                            'Course_PlaylistID' INTEGER,
                            'CourseCode' TEXT,
                            'Ordering' INTEGER
                        );",

            @"CREATE TABLE 'LearningPlan' 
                        (
                            'LearningPlanID' INTEGER PRIMARY KEY,
                            'Code' TEXT,
                            'Name' TEXT,
                            'StartDate' TEXT,
                            'EndDate' TEXT,
                            'IsCompanySpecific' INTEGER,
                            'Display_In_SelfService' INTEGER,
                            'GracePeriodDays' INTEGER
                        );",

            @"CREATE TABLE 'LearningPlanRequirements' 
                        (
                            'LearningPlanRequirementID' INTEGER PRIMARY KEY,
                            'LearningPlanID' INTEGER,
                            'Type' TEXT,
                            'Name' TEXT,
                            'ParentID' INTEGER,
                            'Priority' INTEGER
                        );",

            @"CREATE TABLE 'Parent' 
                        (
                            'ParentID' INTEGER PRIMARY KEY,
                            'ParentCode' TEXT,
                            'ParentName' TEXT,
                            'IsCompanySpecific' INTEGER
                        );",

            @"CREATE TABLE 'Questiontext' 
                        (
                            'Graded' TEXT,
                            'QuestionID' TEXT PRIMARY KEY,
                            'TestID' TEXT,
                            'QuestionType' TEXT,
                            'QuestionNumber' INTEGER,
                            'Question' TEXT,
                            'Correct' TEXT
                        );",

           @"CREATE TABLE 'Student' 
(
                            'StudentID' INTEGER PRIMARY KEY,
                            'StudentNumber' TEXT,
                            'LastName' TEXT,
                            'FirstName' TEXT,
                            'New' INTEGER,
                            'Worksite' TEXT,
                            'BarcodeID1' TEXT, 
                            'BarcodeID2' TEXT, 
                            'BarcodeID3' TEXT, 
                            'BarcodeID4' TEXT,                            
                            'BarcodeID5' TEXT, 
                            'BarcodeID6' TEXT, 
                            'BarcodeID7' TEXT, 
                            'BarcodeID8' TEXT, 
                            'BarcodeID9' TEXT, 
                            'BarcodeID10' TEXT
                        );",

            @"CREATE TABLE 'Test' 
                        (
                            'TestID' TEXT PRIMARY KEY,
                            'Type' TEXT,
                            'Passing' TEXT,
                            'CourseID' TEXT,
                            'AnswerTime' TEXT,
                            'Associations' TEXT
                        );",

            @"CREATE TABLE 'TranslatedCourseCategories' 
                        (
                            'Id' INTEGER PRIMARY KEY AUTOINCREMENT, 
                            'CourseCategoryId' INTEGER NOT NULL, 
                            'Locale' TEXT NOT NULL, 
                            'Name' TEXT NOT NULL
                        );",

            @"CREATE TABLE 'TranslatedLearningPlans' 
                        (
                            'Id' INTEGER PRIMARY KEY AUTOINCREMENT,
                            'LearningPlanID' INTEGER NOT NULL,
                            'Locale' TEXT NOT NULL,
                            'Name' TEXT NOT NULL
                        );",

            @"CREATE TABLE 'TranslatedParents' 
                        (
                            'Id' INTEGER PRIMARY KEY AUTOINCREMENT,
                            'ParentID' INTEGER NOT NULL,
                            'Locale' TEXT NOT NULL,
                            'Name' TEXT NOT NULL
                        );",

            @"CREATE TABLE 'User_Group' 
                        (
                            'User_GroupID' INTEGER PRIMARY KEY AUTOINCREMENT, 
                            'Name' TEXT
                        );",

            @"CREATE TABLE 'Version' 
                        (
                            'VersionNumber' TEXT
                        );"
        };

        return tableDefinitions;
    }

    /// <summary>
    /// All tables and the version row are created in one transaction, so a failure leaves no tables
    /// behind. On failure the file is removed and the error is passed on, so the next call to
    /// CreateDatabaseIfNotExist will create the database again.
    /// </summary>
    private void CreateDatabase()
    {
        // Holds the caught exception so the cleanup can run after the using blocks below have
        // disposed the transaction and the connection. The file is deleted only once this
        // connection is closed.
        Exception failure = null;
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            // The connection has to be open before BeginTransaction can start a transaction on it.
            connection.Open();
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // One command object is reused for every statement, and only its text changes
                    // between executions.
                    var command = connection.CreateCommand();

                    // The statements run in list order. The first one that fails jumps to the
                    // catch, which skips the remaining tables and the version insert.
                    foreach (var td in TableDefinitions())
                    {
                        command.CommandText = td;
                        command.ExecuteNonQuery();
                    }

                    // Insert the new version number
                    var newVersionStatement = "INSERT INTO Version (VersionNumber) VALUES (@versionNumber);";
                    command.CommandText = newVersionStatement;

                    var newVersionParameter = command.CreateParameter();
                    newVersionParameter.ParameterName = "@versionNumber";
                    // This schema version string is the only row the Version table holds after
                    // creation.
                    newVersionParameter.Value = "8.4.0";

                    // Clears any parameters left on the reused command, so it carries only
                    // @versionNumber when the insert runs.
                    command.Parameters.Clear();
                    command.Parameters.Add(newVersionParameter);

                    command.ExecuteNonQuery();

                    // Nothing created above is persisted until this commit, which makes all twenty
                    // tables and the version row visible together.
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // The log entry comes before Rollback, so it is written even if Rollback
                    // itself throws.
                    _customLogger.Log("Rollbacking create database", Category.Exception, Priority.Medium, GetType());
                    transaction.Rollback();
                    _customLogger.LogException(e);
                    // The exception is not rethrown here. The using blocks first dispose the
                    // transaction and the connection, so the file can be removed afterwards.
                    failure = e;
                }
            }
        }

        if (failure != null)
        {
            // Pooled connections keep the file open, so they are closed before it is removed.
            SqliteConnection.ClearAllPools();
            // Removes the partly created file, so the next CreateDatabaseIfNotExist finds it
            // missing and builds it again.
            File.Delete(DatabaseName);
            // Rethrows the original exception with its original stack trace intact, rather than
            // one that starts here.
            ExceptionDispatchInfo.Capture(failure).Throw();
        }
    }
}
