/*
 * Migration 8_3_4 fills null or empty StudentNumber values in Is_In_Group from the Student row
 * whose StudentID matches UserID, inside the caller's transaction. Rows without a matching student
 * get NULL.
 */
using System.Data;
using Dapper;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
	public class v8_3_4 : Migration
	{
		public override Quatetro.Core.Models.Version Version => new Quatetro.Core.Models.Version("8_3_4");

		protected override string Script => @"
			UPDATE Is_In_Group
            SET StudentNumber = (SELECT s.StudentNumber 
                                 FROM Student s 
                                 WHERE s.StudentID = Is_In_Group.UserID)
            WHERE (StudentNumber IS NULL OR StudentNumber = '');";

		public override void RunUpdate(IDbTransaction transaction)
		{
			transaction.Connection.Execute(Script, transaction: transaction);
		}
	}
}
