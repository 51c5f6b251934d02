/*
 * Builds small zip archives on disk and checks how the Zip module's code unpacks them. Course
 * packages yield only their xml and locale trees under a course folder, and an entry that climbs
 * out of it is refused. The content player unpacker, resolved through the module's own container
 * registrations, extracts a whole archive and reports failure for a missing file. Each test works
 * inside a disposable temporary folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using BriraTix.Core.Interface;
using BriraTix.Tests.Core;
using BriraTix.Tests.Libs;
using BriraTix.Zip.Model;
using BriraTix.Zip.Module;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace BriraTix.Tests.Webservice
{
    /// <summary>Course packages and the content player unpacked as the Zip module's classes do it.</summary>
    public class ZipTests
    {
        /// <summary>
        /// Writes each text as a UTF-8 entry and returns the path for chaining. With folderEntries
        /// set, it first adds a directory entry named after the first file's top folder, for
        /// example "UABC/" for "UABC/xml/config.xml". This lets tests cover archives with and
        /// without explicit folder entries, and it needs at least one file.
        /// </summary>
        internal static string MakeZip(string path, bool folderEntries, params (string Name, string Text)[] files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            if (folderEntries) zip.CreateEntry(files[0].Name.Split('/')[0] + "/");
            foreach (var (name, text) in files)
            {
                // Each entry stream is closed before the next entry is created, since an archive
                // in Create mode allows only one open entry stream at a time.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.UTF8);
                writer.Write(text);
            }
            return path;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Built_in_package_puts_its_xml_and_locale_files_in_the_course_folder(bool folderEntries)
        {
            using var temp = new TempFolder();
            var zip = MakeZip(temp.Combine("UABC-en-US.zip"), folderEntries,
                ("UABC/xml/config.xml", "<course><version>2.0</version></course>"),
                ("UABC/xml/pages/p1.xml", "<page/>"),
                ("UABC/locale/en-US/xml/config.xml", "<course><name>Safety</name></course>"),
                ("UABC/readme.txt", "not unpacked"));
            var course = temp.Combine("MODULES", "UABC");

            // As the asserts trace: UABC/xml/config.xml lands in course/xml_en-US/config.xml,
            // nested pages keep their subfolder, locale files keep their own path, and readme.txt
            // is skipped.
            ZipUtils.ExtractXMLAndLocaleFiles(zip, "xml_en-US", course);

            Assert.Contains("2.0", File.ReadAllText(Path.Combine(course, "xml_en-US", "config.xml")));
            Assert.True(File.Exists(Path.Combine(course, "xml_en-US", "pages", "p1.xml")));
            Assert.Contains("Safety", File.ReadAllText(Path.Combine(course, "locale", "en-US", "xml", "config.xml")));
            Assert.False(File.Exists(Path.Combine(course, "readme.txt")));
        }

        [Fact]
        public void Package_entry_leading_out_of_the_course_folder_is_refused()
        {
            using var temp = new TempFolder();
            // The ".." segments climb past UABC and the course folder to the temp root.
            var zip = MakeZip(temp.Combine("bad.zip"), true, ("UABC/xml/../../../escaped.txt", "x"));

            // The whole extraction fails with IOException, and nothing is written outside the
            // target.
            Assert.Throws<IOException>(() => ZipUtils.ExtractXMLAndLocaleFiles(zip, "xml_en-US", temp.Combine("MODULES", "UABC")));
            Assert.False(File.Exists(temp.Combine("escaped.txt")));
        }

        [Fact]
        public void Content_player_is_unpacked_by_the_registered_unpacker()
        {
            using var temp = new TempFolder();
            var container = new UnityContainerExtension();
            container.RegisterInstance(typeof(ICustomLogger), new RecordingLogger());
            container.RegisterInstance(typeof(IContainerProvider), container);
            new ZipModule().RegisterTypes(container);
            var unpacker = container.Resolve<IUnCompressContentPlayer>();
            var zip = MakeZip(temp.Combine("ContentPlayer.zip"), false, ("index.html", "<html/>"), ("js/player.js", "play()"));
            var target = temp.Combine("DATA", "COURSEPLAYER");

            // Subfolders such as js are kept, and a missing archive gives false rather than an
            // exception.
            Assert.True(unpacker.Extract(zip, target));
            Assert.Equal("play()", File.ReadAllText(Path.Combine(target, "js", "player.js")));
            Assert.False(unpacker.Extract(temp.Combine("missing.zip"), target));
        }
    }
}
