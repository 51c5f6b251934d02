/*
 * Exercises the updater's download checks: taking an MD5 digest from the text of an .md5 file,
 * verifying a downloaded file against it, renaming a download to .zip over an earlier one, and
 * deleting files or folders while ignoring those already gone. Each test works inside its own
 * TempFolder, which is removed when the test ends.
 */
using System;
using System.IO;
using Alchemy.Player.UpdaterShared.Util;
using Xunit;

namespace BriraTix.Tests.Libs
{
    public class UpdaterSharedTests
    {
        // MD5 of the ASCII text "installer".
        private const string InstallerMd5 = "97384261b8bbf966df16e5ad509922db";

        /// <summary>
        /// Both inputs must yield the same lowercase digest: a bare uppercase digest, and a digest
        /// followed by two spaces, a file name and a newline.
        /// </summary>
        [Theory]
        [InlineData("97384261B8BBF966DF16E5AD509922DB")]
        [InlineData("97384261b8bbf966df16e5ad509922db  PlayerSetup.exe\n")]
        public void The_digest_is_taken_from_an_md5_file_and_checked_against_the_download(string md5Text)
        {
            using var temp = new TempFolder();
            var download = temp.Write("PlayerSetup.exe", "installer");

            var expected = Md5Helper.ExtractMd5(md5Text);

            Assert.Equal(InstallerMd5, expected);
            Assert.True(Md5Helper.VerifyFileMd5(download, expected));
            // Appending one character changes the file's contents, so the same expected digest
            // must now fail.
            File.AppendAllText(download, "!");
            Assert.False(Md5Helper.VerifyFileMd5(download, expected));
        }

        [Fact]
        public void An_md5_file_without_a_digest_or_a_missing_download_is_an_error()
        {
            using var temp = new TempFolder();

            // Text with no digest in it must throw, not return an empty or partial digest.
            Assert.Throws<FormatException>(() => Md5Helper.ExtractMd5("<html>404 Not Found</html>"));
            Assert.Throws<FileNotFoundException>(() => Md5Helper.VerifyFileMd5(temp.Combine("missing.exe"), InstallerMd5));
        }

        [Fact]
        public void A_checked_download_is_renamed_to_zip_over_an_earlier_one()
        {
            using var temp = new TempFolder();
            var download = temp.Write("Player.bin", "new");
            temp.Write("Player.zip", "old");

            // The rename must replace the existing Player.zip with the new contents; once the
            // source is gone, a second call must throw FileNotFoundException.
            FileHandling.ChangeFileExtensionToZip(download);

            Assert.False(File.Exists(download));
            Assert.Equal("new", File.ReadAllText(temp.Combine("Player.zip")));
            Assert.Throws<FileNotFoundException>(() => FileHandling.ChangeFileExtensionToZip(download));
        }

        [Fact]
        public void Safe_delete_removes_a_file_or_a_directory_and_ignores_what_is_missing()
        {
            using var temp = new TempFolder();
            var file = temp.Write("a.zip", "a");
            temp.Write("extracted/setup.exe", "x");

            file.SafeDelete(null);
            // The second call is on a file already deleted and must not throw.
            file.SafeDelete(null);
            temp.Combine("extracted").SafeDelete(null, isDirectory: true);

            Assert.False(File.Exists(file));
            Assert.False(Directory.Exists(temp.Combine("extracted")));
        }
    }
}
