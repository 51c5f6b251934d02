/*
 * Creates a DownloadedCourses table keyed by an autoincrementing Id, where each CourseID must
 * reference Course and may appear only once.
 */
using Dapper;
using System;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations
{
    public class v8_03_000 : Migration
    {
        public override BriraTix.Core.Models.Version Version => new("8_03_000");

        /// <summary>
        /// Because of IF NOT EXISTS, the statement does nothing on a database that already has this
        /// table, and its rows are kept.
        /// </summary>
        protected override string Script => @"
			CREATE TABLE IF NOT EXISTS DownloadedCourses
			(
				Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
				CourseID TEXT NOT NULL,
				Name TEXT,
				IsCompanySpecific INTEGER,
				Type TEXT,
				FOREIGN KEY (CourseID) REFERENCES Course(CourseID)		
				UNIQUE(CourseID)
			)";

        public override void RunUpdate(IDbTransaction transaction)
        {
            transaction.Connection.Execute(Script);
        }
    }
}
