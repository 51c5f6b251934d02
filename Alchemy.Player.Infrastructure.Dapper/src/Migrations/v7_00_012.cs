/*
 * Moves course file details out of Course into a new CourseFiles table, adds category tables, and
 * rebuilds several existing tables with declared primary and foreign keys. RunUpdate first adds
 * any Course columns that the script reads but an older schema may lack, so the copy statements
 * never hit a missing column, and then runs the script. The rebuilds use the SQLite pattern of
 * creating a temp table, copying rows, dropping the old table and renaming the temp one, because
 * ALTER TABLE cannot add constraints to an existing table.
 */
using System.Data;
using Dapper;
using BriraTix.Core.Interface;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper.Migrations;

public class v7_00_012 : Migration
{

	/// <summary>
	/// UpdateSQLiteDatabase compares this against the stored database version and runs the
	/// migration only while the stored version is lower.
	/// </summary>
	public override Version Version => new Version("7.00.012");

	/// <summary>
	/// The CourseFiles copy must run before Course is rebuilt: the new Course keeps only Type,
	/// CourseID, Name, Locales, Duration, PassingPercentage, ReleaseNotes, Version,
	/// IsCompanySpecific and Category, so the file columns and their values disappear with the
	/// DROP. The copy takes each Course row whose CourseID is non-null and not already in
	/// CourseFiles, leaves Type NULL, and maps FileName to Name, FileSize to Size and so on. Each
	/// later rebuild copies exactly the columns it declares, so any column left out of a temp
	/// table's list is dropped from that table.
	/// </summary>
	protected override string Script => @"
			CREATE TABLE IF NOT EXISTS CourseFiles
			(
				Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
				Name TEXT,
				Size TEXT,
				Hash TEXT,
				UploadDate TEXT,
				Url TEXT,
				LaunchFile TEXT,
				Type TEXT,
				CourseID TEXT NOT NULL,
				FOREIGN KEY (CourseID) REFERENCES Course(CourseID)
			);

			INSERT INTO CourseFiles(Name, Size, Hash, UploadDate, Url, LaunchFile, Type, CourseID)
			SELECT FileName, FileSize, FileHash, FileUploadDate, Url, Launchfile, NULL, CourseID
			FROM Course
			WHERE CourseID IS NOT NULL
			AND CourseID NOT IN (SELECT CourseID FROM CourseFiles);

			CREATE TABLE IF NOT EXISTS CourseCategories
			(
				Id INTEGER NOT NULL,
				Name TEXT NOT NULL,
				[Order] INTEGER,
				PRIMARY KEY (Id)
			);

			CREATE TABLE IF NOT EXISTS TranslatedCourseCategories
			(
				Id INTEGER PRIMARY KEY AUTOINCREMENT,
				CourseCategoryId INTEGER NOT NULL,
				Locale TEXT NOT NULL,
				Name TEXT NOT NULL,
				FOREIGN KEY (CourseCategoryId) REFERENCES CourseCategories(Id)
			);

			CREATE TABLE temp_Answer_534011718
			(
				AnswerID INTEGER PRIMARY KEY AUTOINCREMENT,
				Number INTEGER,
				QuestionID TEXT,
				TestAnswer TEXT,
				FOREIGN KEY (QuestionID) REFERENCES Questiontext(QuestionID)
			);

			INSERT INTO temp_Answer_534011718 (AnswerID,Number,QuestionID,TestAnswer) SELECT AnswerID,Number,QuestionID,TestAnswer FROM Answer;
			DROP TABLE Answer;
			ALTER TABLE temp_Answer_534011718 RENAME TO Answer;

			CREATE TABLE temp_Course_1655911537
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
				PRIMARY KEY (CourseID)
			);

			INSERT INTO temp_Course_1655911537 (Type,CourseID,Name,Locales,Duration,PassingPercentage,ReleaseNotes,Version,IsCompanySpecific,Category) SELECT Type,CourseID,Name,Locales,Duration,PassingPercentage, ReleaseNotes, Version, IsCompanySpecific, Category FROM Course;
			DROP TABLE Course;
			ALTER TABLE temp_Course_1655911537 RENAME TO Course;

			CREATE TABLE temp_Facilitator_630327709
			(
				StudentID TEXT,
				PRIMARY KEY (StudentID),
				FOREIGN KEY (StudentID) REFERENCES Student(StudentID)
			);

			INSERT INTO temp_Facilitator_630327709 (StudentID) SELECT StudentID FROM Facilitator;
			DROP TABLE Facilitator;
			ALTER TABLE temp_Facilitator_630327709 RENAME TO Facilitator;

			CREATE TABLE temp_Is_In_Group_1752227528
			(
				Is_In_GroupID INTEGER PRIMARY KEY AUTOINCREMENT,
				User_GroupID INTEGER,
				UserID TEXT,
				UserRemote TEXT,
				FOREIGN KEY (UserID) REFERENCES Student(StudentID),
				FOREIGN KEY (User_GroupID) REFERENCES User_Group(User_GroupID)
			);

			INSERT INTO temp_Is_In_Group_1752227528 (Is_In_GroupID,User_GroupID,UserID,UserRemote) SELECT Is_In_GroupID,User_GroupID,UserID,UserRemote FROM Is_In_Group;
			DROP TABLE Is_In_Group;
			ALTER TABLE temp_Is_In_Group_1752227528 RENAME TO Is_In_Group;

			CREATE TABLE temp_Is_In_Playlist_726643700
			(
				Is_In_PlaylistID INTEGER PRIMARY KEY AUTOINCREMENT,
				Course_PlaylistID INTEGER,
				CourseCode TEXT,
				Ordering INTEGER,
				FOREIGN KEY (Course_PlaylistID) REFERENCES Course_Playlist(Course_PlaylistID),
				FOREIGN KEY (CourseCode) REFERENCES Course(CourseID)
			);

			INSERT INTO temp_Is_In_Playlist_726643700 (Is_In_PlaylistID,Course_PlaylistID,CourseCode,Ordering) SELECT Is_In_PlaylistID,Course_PlaylistID,CourseCode,Ordering FROM Is_In_Playlist;
			DROP TABLE Is_In_Playlist;
			ALTER TABLE temp_Is_In_Playlist_726643700 RENAME TO Is_In_Playlist;

			CREATE TABLE temp_Last_Group_1848543519
			(
				StudentID TEXT,
				RemoteNum INTEGER,
				PRIMARY KEY (StudentID),
				FOREIGN KEY (StudentID) REFERENCES Student(StudentID)
			);

			INSERT INTO temp_Last_Group_1848543519 (StudentID,RemoteNum) SELECT StudentID,RemoteNum FROM Last_Group;
			DROP TABLE Last_Group;
			ALTER TABLE temp_Last_Group_1848543519 RENAME TO Last_Group;

			CREATE TABLE temp_Questiontext_822959691
			(
				Graded TEXT,
				QuestionID TEXT,
				TestID TEXT,
				QuestionType TEXT,
				QuestionNumber INTEGER,
				Question TEXT,
				Correct TEXT,
				PRIMARY KEY (QuestionID),
				FOREIGN KEY (TestID) REFERENCES Test(TestID)
			);

			INSERT INTO temp_Questiontext_822959691 (Graded,QuestionID,TestID,QuestionType,QuestionNumber,Question,Correct) SELECT Graded,QuestionID,TestID,QuestionType,QuestionNumber,Question,Correct FROM Questiontext;
			DROP TABLE Questiontext;
			ALTER TABLE temp_Questiontext_822959691 RENAME TO Questiontext;

			CREATE TABLE temp_Test_1944859510
			(
				TestID TEXT,
				Type TEXT,
				Passing TEXT,
				CourseID TEXT,
				AnswerTime TEXT,
				Associations TEXT,
				PRIMARY KEY (TestID),
				FOREIGN KEY (CourseID) REFERENCES Course(CourseID)
			);

			INSERT INTO temp_Test_1944859510 (TestID,Type,Passing,CourseID,AnswerTime,Associations) SELECT TestID,Type,Passing,CourseID,AnswerTime,Associations FROM Test;
			DROP TABLE Test;
			ALTER TABLE temp_Test_1944859510 RENAME TO Test;";

	/// <summary>
	/// Runs the column checks and then the script on the transaction's connection; any exception
	/// from these steps reaches the caller, UpdateSQLiteDatabase.
	/// </summary>
	public override void RunUpdate(IDbTransaction transaction)
	{
		HashSet<string> columnNameSet = GetColumnsForTable(transaction, "Course");

		// The script's INSERT ... SELECT statements read every column checked here. On a schema
		// that lacks one, the column is added empty: for example, a Course without Category gains
		// the column, and the rebuilt Course then holds NULL Category in every row.
		EnsureColumn(columnNameSet, transaction, "Course", "FileName", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "FileHash", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "FileSize", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "FileUploadDate", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "URL", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "LaunchFile", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "CourseID", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "ReleaseNotes", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "Version", "TEXT");
		EnsureColumn(columnNameSet, transaction, "Course", "IsCompanySpecific", "INTEGER");
		EnsureColumn(columnNameSet, transaction, "Course", "Category", "TEXT");

		transaction.Connection.Execute(Script);
	}
}
