/*
 * Adds learning plan tables, a Parent table and translation tables for plans and parents, then
 * rebuilds Course with a ParentID column that references Parent. RunUpdate makes sure Course has
 * ParentID before the script runs, because the rebuild copies that column from the old table and
 * its SELECT would fail without it. Existing courses keep whatever ParentID they had, or NULL when
 * the column was just added.
 */
using System.Data;
using Dapper;
using BriraTix.Core.Interface;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations;

public class v7_01_059 : Migration
{

	public override Version Version => new Version("7.01.059");

	/// <summary>
	/// LearningPlanRequirements names Parent in a foreign key before Parent is created; SQLite
	/// accepts this because foreign keys are only checked when rows change. The new tables use IF
	/// NOT EXISTS, but the Course rebuild does not, so its temp table name must not already exist
	/// when the script runs.
	/// </summary>
	protected override string Script => @"
            CREATE TABLE IF NOT EXISTS LearningPlan
            (
                LearningPlanID INTEGER,
                Code TEXT,
                Name TEXT,
                StartDate TEXT,
                EndDate TEXT,
                IsCompanySpecific INTEGER,
                Display_In_SelfService INTEGER,
                PRIMARY KEY (LearningPlanID)
            );

            CREATE TABLE IF NOT EXISTS LearningPlanRequirements
            (
                LearningPlanRequirementID INTEGER,
                LearningPlanID INTEGER,
                Type TEXT,
                Name TEXT,
                ParentID INTEGER,
                PRIMARY KEY (LearningPlanRequirementID),
                FOREIGN KEY (ParentID) REFERENCES Parent(ParentID),
                FOREIGN KEY (LearningPlanID) REFERENCES LearningPlan(LearningPlanID)
            );

            CREATE TABLE IF NOT EXISTS Parent
            (
                ParentID INTEGER,
                ParentCode TEXT,
                ParentName TEXT,
                IsCompanySpecific INTEGER,
                PRIMARY KEY (ParentID)
            );

            CREATE TABLE IF NOT EXISTS TranslatedLearningPlans
            (
                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                LearningPlanID INTEGER NOT NULL,
                Locale TEXT NOT NULL,
                Name TEXT NOT NULL,
                FOREIGN KEY (LearningPlanID) REFERENCES LearningPlan(LearningPlanID)
            );

            CREATE TABLE IF NOT EXISTS TranslatedParents
            (
                Id INTEGER PRIMARY KEY AUTOINCREMENT,
                ParentID INTEGER NOT NULL,
                Locale TEXT NOT NULL,
                Name TEXT NOT NULL,
                FOREIGN KEY (ParentID) REFERENCES Parent(ParentID)
            );

            CREATE TABLE temp_Course_919275682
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
                FOREIGN KEY (ParentID) REFERENCES Parent(ParentID),
                PRIMARY KEY (CourseID)
            );

            INSERT INTO temp_Course_919275682 (Type,CourseID,Name,Locales,Duration,PassingPercentage,ReleaseNotes,Version,IsCompanySpecific,Category,ParentID) SELECT Type,CourseID,Name,Locales,Duration,PassingPercentage,ReleaseNotes,Version,IsCompanySpecific,Category,ParentID FROM Course;
            DROP TABLE Course;
            ALTER TABLE temp_Course_919275682 RENAME TO Course;";

	/// <summary>
	/// Follows the same two steps as the other migrations: check the Course columns, then run the
	/// script on the same connection.
	/// </summary>
	public override void RunUpdate(IDbTransaction transaction)
	{
		HashSet<string> columnNameSet = GetColumnsForTable(transaction, "Course");

		// Adds ParentID as INTEGER only when it is missing, matching the type it has in the
		// rebuilt table.
		EnsureColumn(columnNameSet, transaction, "Course", "ParentID", "INTEGER");

		transaction.Connection.Execute(Script);
	}
}
