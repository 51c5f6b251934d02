/*
 * Runs one SQL command text against a SQLite database file and returns a readable outcome message
 * instead of throwing.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Data;

namespace Alchemy.InstallShield.Helper
{
    public class DatabaseScripts
    {
        public string ExcuteUpgradeScript(string databaseLocation, string commandText)
        {
            var scriptExecutedSuccessfully = $"The following SQL script was executed successfully. Database File: {databaseLocation} Command Text: {commandText}";
            // The success text goes to the event log before the command runs, and it is also the
            // return value unless the command fails.
            EventLogging.Log(scriptExecutedSuccessfully);

            var connectionString = $"Data Source={databaseLocation};";
            var sqliteConnection = new SqliteConnection(connectionString);

            try
            {
                var sqliteCommand = new SqliteCommand(commandText, sqliteConnection);

                sqliteConnection.Open();
                sqliteCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                // Any failure, such as a bad path or a SQL error, is swallowed here; the returned
                // text switches to the failure message, so callers can tell the outcome only from
                // the string.
                scriptExecutedSuccessfully = $"The following SQL script failed to execute. Database File: {databaseLocation} Command Text: {commandText} Error Message: {exception.Message}";
                EventLogging.LogWarning(scriptExecutedSuccessfully);
            }
            finally
            {
                // Open may have thrown, so the connection is closed only if it actually opened.
                if (sqliteConnection.State == ConnectionState.Open)
                {
                    sqliteConnection.Close();
                }
            }

            return scriptExecutedSuccessfully;
        }
    }
}
