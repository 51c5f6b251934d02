/*
 * Adds Description, Competencies and Enabled columns to Course and rebuilds the table so its
 * declared schema keeps CourseID as primary key and ParentID as a foreign key to Parent. RunUpdate
 * adds the three columns first when they are absent, so the rebuild's SELECT can read them;
 * courses that lacked them end up with NULL in those columns.
 */
using System.Data;
using Dapper;
using BriraTix.Core.Interface;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations;

public class v7_03_014 : Migration
{

	public override Version Version => new Version("7.03.014");

	protected override string Script => @"
            CREATE TABLE temp_Course_2041175501
            (
                Type TEXT,
                CourseID TEXT,
                Name TEXT,
                Locales TEXT,
                Duration TEXT,
                PassingPercentage TEXT,
                ReleaseNotes TEXT,
                Version TEXT,
                IsCompanySpecific INTEGER,
                Category TEXT,
                ParentID INTEGER,
                Description TEXT,
                Competencies TEXT,
                Enabled INTEGER,
                PRIMARY KEY (CourseID),
                FOREIGN KEY (ParentID) REFERENCES Parent(ParentID)
            );

            INSERT INTO temp_Course_2041175501 (Type,CourseID,Name,Locales,Duration,PassingPercentage,ReleaseNotes,Version,IsCompanySpecific,Category,ParentID,Description,Competencies,Enabled) SELECT Type,CourseID,Name,Locales,Duration,PassingPercentage,ReleaseNotes,Version,IsCompanySpecific,Category,ParentID, Description, Competencies, Enabled FROM Course;
            DROP TABLE Course;
            ALTER TABLE temp_Course_2041175501 RENAME TO Course;";

	/// <summary>
	/// Nothing here is undone on failure; rollback is left to the owner of the transaction.
	/// </summary>
	public override void RunUpdate(IDbTransaction transaction)
	{
		HashSet<string> columnNameSet = GetColumnsForTable(transaction, "Course");

		EnsureColumn(columnNameSet, transaction, "Course", "Description", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "Competencies", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "Enabled", "INTEGER");

		transaction.Connection.Execute(Script);
	}
}
