/*
 * Builds the player's database stack for tests on a SQLite file inside a temporary folder. The
 * repositories, connection provider, logger and encryption are all registered in one Unity
 * container, and tests resolve them by interface. Created runs the creation step before the update
 * step, so a test starts at the newest schema. Execute and Column open their own connections,
 * letting a test edit or read the file directly, outside the repositories. TestLogger keeps log
 * lines for assertions, and ReversingEncryption is the encryption the tests pass in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Core.Interface;
using BriraTix.Tests.Libs;
using Microsoft.Data.Sqlite;
using Prism.Ioc;
using Prism.Unity;

namespace BriraTix.Tests.Data
{
    /// <summary>
    /// The player's database classes registered as the Shell (App.xaml.cs), the course module and the user module
    /// register them, on a real SQLite file in a temporary folder.
    /// </summary>
    internal sealed class PlayerDatabase : IDisposable
    {
        /// <summary>
        /// Holds the database file and is deleted when the database is disposed.
        /// </summary>
        private readonly TempFolder _folder = new();

        public PlayerDatabase(IDataEncryptionService encryption)
        {
            File = _folder.Combine("quatetro.dbf");
            Container.RegisterInstance(typeof(ICustomLogger), Logger);
            // Every resolve gets a provider for the same file, so all repositories work on one
            // database.
            Container.Register<IDatabaseConnectionProvider>(() => new SqliteConnectionProvider("Data Source=" + File));
            Container.Register<IDapperWrapper, DapperWrapper>();
            // The same encryption instance serves every repository. Each test chooses it through
            // the constructor.
            Container.RegisterInstance(typeof(IDataEncryptionService), encryption);
            Container.Register<ICourseRepository, CourseRepository>();
            Container.Register<ITestRepository, TestRepository>();
            Container.Register<IQuestionRepository, QuestionRepository>();
            Container.Register<IAnswerRepository, AnswerRepository>();
            Container.Register<IUserGroupRepository, UserGroupRepository>();
            Container.Register<IFacilitatorRepository, FacilitatorRepository>();
            Container.Register<ICreateSQLiteDatabase, CreateSQLiteDatabase>();
            Container.Register<IUpdateSQLiteDatabase, UpdateSQLiteDatabase>();
            Container.Register<IPlayListRepository, PlayListRepository>();
            Container.Register<ILearningPlanRepository, LearningPlanRepository>();
            Container.Register<IParentRepository, ParentRepository>();
            Container.Register<IStudentRepository, StudentRepository>();
        }

        public string File { get; }

        public UnityContainerExtension Container { get; } = new();

        public TestLogger Logger { get; } = new();

        /// <summary>
        /// Resolves any registered interface with its dependencies filled from the container.
        /// </summary>
        public T Get<T>() => Container.Resolve<T>();

        /// <summary>Creates the database as the Shell does at start: create if absent, then migrate.</summary>
        public PlayerDatabase Created()
        {
            // The database is created first, and the update runs only on a file that already
            // exists. Returning this lets a field initializer build and prepare the database in
            // one expression.
            Get<ICreateSQLiteDatabase>().CreateDatabaseIfNotExist();
            Get<IUpdateSQLiteDatabase>().UpdateIfNeeded();
            return this;
        }

        public void Execute(string sql)
        {
            // Uses a separate connection from the repositories. The whole text runs as one
            // command, so a test can pass several statements separated by semicolons.
            using var connection = new SqliteConnection("Data Source=" + File);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        public List<string> Column(string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + File);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var values = new List<string>();
            while (reader.Read()) values.Add(reader.IsDBNull(0) ? null : reader.GetValue(0).ToString());
            return values;
        }

        public void Dispose()
        {
            // Pooled connections can keep the file open. Clearing them first lets the folder and
            // its file be deleted.
            SqliteConnection.ClearAllPools();
            _folder.Dispose();
        }
    }

    /// <summary>Keeps what is logged, for the tests to read.</summary>
    internal sealed class TestLogger : ICustomLogger
    {
        /// <summary>
        /// Every log call adds one line here, in the order the calls were made.
        /// </summary>
        public List<string> Events { get; } = new();

        /// <summary>
        /// Lines read as "category: message", so tests search for part of a message.
        /// </summary>
        public void Log(string message, Category category, Priority priority) => Events.Add(category + ": " + message);

        public void Log(string message, Category category, Priority priority, Type objectType) => Log(message, category, priority);

        /// <summary>
        /// Exceptions are kept as "Exception: " followed by their message only.
        /// </summary>
        public void LogException(Exception ex) => Events.Add("Exception: " + ex.Message);

        public void LogMessageBox(string message, Category category, Priority priority) => Log(message, category, priority);

        public void LogExceptionMessage(Exception ex) => LogException(ex);

        public void LogExceptionDisplayCustomText(Exception ex, string customMessage) => LogException(ex);

        public List<string> GetEvents() => Events;

        public void ResetEvents() => Events.Clear();
    }

    /// <summary>
    /// Stands where the player's DataEncryptionService stands when it cannot run (it needs the Windows machine key
    /// container): a reversible text transform, the same for the same input, as the lookups by encrypted value need.
    /// </summary>
    internal sealed class ReversingEncryption : IDataEncryptionService
    {
        /// <summary>
        /// Reversing text twice gives back the original, so DecryptString undoes EncryptString.
        /// Equal inputs give equal outputs, for example "E100" becomes "001E".
        /// </summary>
        public string EncryptString(string clearText) => new string(clearText.Reverse().ToArray());

        public string DecryptString(string encryptedText) => new string(encryptedText.Reverse().ToArray());
    }
}
