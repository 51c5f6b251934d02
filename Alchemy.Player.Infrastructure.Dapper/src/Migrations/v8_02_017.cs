using Dapper;
using System;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    /// <summary>
    /// Adds Facilitator.StudentNumber and fills it from Student.
    /// </summary>
    public class v8_02_017 : Migration
    {
        public override BriraTix.Core.Models.Version Version => new ("8.02.017");

        /// <summary>
        /// The inner subquery matches each Facilitator row to its own Student by StudentID.
        /// Each Facilitator row therefore gets its own student's StudentNumber.
        /// </summary>
        protected override string Script => @"
            -- Create the new columns for the Facilitator table
            ALTER TABLE Facilitator
            ADD COLUMN StudentNumber TEXT;

            -- Fix any current broken connections between the tables and the new column
			UPDATE Facilitator
			SET StudentNumber = 
                (SELECT StudentNumber 
                FROM Student 
                WHERE Student.StudentID = Facilitator.StudentID)";


        public override void RunUpdate(IDbTransaction transaction)
        {
            // Create the new columns.
            transaction.Connection.Execute(Script);

        }
    }
}
