/*
 * Backfills Is_In_Group.StudentNumber from the Student row whose StudentID equals UserID, but only
 * where the value is NULL or empty. Rows with no matching student get NULL from the subquery and
 * so stay unfilled.
 */
using Dapper;
using System;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    public class v8_03_004 : Migration
    {
        public override BriraTix.Core.Models.Version Version => new("8_03_004");

        protected override string Script => @"
			UPDATE Is_In_Group
            SET StudentNumber = (SELECT s.StudentNumber 
                                 FROM Student s 
                                 WHERE s.StudentID = Is_In_Group.UserID)
            WHERE (StudentNumber IS NULL OR StudentNumber = '');";

        public override void RunUpdate(IDbTransaction transaction)
        {
            transaction.Connection.Execute(Script);
        }
    }
}
