/*
 * Checks that support compression gathers the settings file, codes, logs and archived training
 * records from the player's data folder into one password-protected zip, with a copy of the
 * database whose learner names are readable. The test seeds a new database with one student and
 * writes sample files beside it. It then runs the compressor on that folder and opens the zip with
 * the password. Finally it compares entry names and extracts the database copy to query it next to
 * the live file.
 */
using System.IO;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Tests.Core;
using BriraTix.Tests.Data;
using BriraTix.XmlLinq.Model;
using BriraTix.Zip;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BriraTix.Tests.Webservice
{
    /// <summary>The zip of records for support, made from the player's data folder.</summary>
    public class SupportZipTests
    {
        [Fact]
        public void Settings_logs_records_and_the_database_with_readable_learners_go_into_the_password_protected_zip()
        {
            // The encryption given here is why the stored name differs from the readable one
            // checked at the end.
            using var db = new PlayerDatabase(new ReversingEncryption()).Created();
            db.Get<IStudentRepository>().AddStudent(new Student { StudentNumber = "E100", FirstName = "Bo", LastName = "Ng", New = 0 });
            var data = Path.GetDirectoryName(db.File);
            File.WriteAllText(Path.Combine(data, "quatetro_specific.xml"), "<quatetro/>");
            File.WriteAllText(Path.Combine(data, "RF_CODES.txt"), "codes");
            Directory.CreateDirectory(Path.Combine(data, "LOGS"));
            File.WriteAllText(Path.Combine(data, "LOGS", "player.log"), "log");
            Directory.CreateDirectory(Path.Combine(data, "QUATETRO_ARCHIVE"));
            File.WriteAllText(Path.Combine(data, "QUATETRO_ARCHIVE", "ARas20240105091500.xml"), "<TrainingRecord><Language>en-US</Language></TrainingRecord>");
            var compress = new CompressSupportFiles(new XmlLinqIO(db.Logger, new DisabledDataEncryptionService()), db.Get<IStudentRepository>(), new RecordingLogger());

            compress.ProcessCompression(data);

            using var zip = new ZipFile(Path.Combine(data, "AlchemySupportFiles.zip")) { Password = "<support-zip-password>" };
            // Ordinal order puts uppercase before lowercase, so LOGS, QUATETRO_ARCHIVE and
            // RF_CODES.txt come before the two quatetro names, and '.' sorts before '_'.
            Assert.Equal(new[] { "LOGS/player.log", "QUATETRO_ARCHIVE/ARas20240105091500.xml", "RF_CODES.txt", "quatetro.dbf", "quatetro_specific.xml" },
                zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.All(zip.Cast<ZipEntry>(), e => Assert.True(e.IsCrypted));
            var copy = Path.Combine(data, "support.dbf");
            // The entry is written out to a real file because Sqlite opens databases by path.
            using (var source = zip.GetInputStream(zip.GetEntry("quatetro.dbf")))
            using (var target = File.Create(copy))
                source.CopyTo(target);
            // The zipped copy holds "Bo" while the live file still holds "oB", so names are
            // decrypted only in the copy and the source stays as stored.
            Assert.Equal("Bo", Single(copy, "SELECT FirstName FROM Student"));
            Assert.Equal("oB", Single(db.File, "SELECT FirstName FROM Student"));
            // Drops pooled connections so no open handle keeps the database files locked after the
            // test.
            SqliteConnection.ClearAllPools();
        }

        /// <summary>
        /// Returns the first column of the first row as a string, or null when the query yields no
        /// rows.
        /// </summary>
        private static string Single(string file, string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            return (string)command.ExecuteScalar();
        }
    }
}
