/*
 * Checks the content installer's zip handling on a password-protected course package built at run
 * time with SharpZipLib. MakePackage writes a base folder holding xml/ and locale/ entries plus a
 * stray file. The tests then read the package's config through CompressionUtils, try a wrong
 * password, and unpack the package over an existing content folder.
 */
using System.IO;
using System.Text;
using Alchemy.InstallShield.ContentInstaller;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace BriraTix.Tests.Libs
{
    public class ContentInstallerTests
    {
        /// <summary>
        /// The same password encrypts the package and is passed to the reader, so only a
        /// deliberately different one fails.
        /// </summary>
        private const string Password = "course-password";

        /// <summary>A course package as the content installer gets it: one base folder, xml/ and locale/.</summary>
        private static string MakePackage(TempFolder temp, string version)
        {
            var zip = temp.Combine("UABC_en-US.zip");
            // Setting Password encrypts every entry. Because of `using var`, the stream is
            // disposed when the method ends, which finishes the archive before the caller opens
            // it.
            using var output = new ZipOutputStream(File.Create(zip)) { Password = Password };
            output.PutNextEntry(new ZipEntry("UABC/"));
            void Add(string name, string text)
            {
                output.PutNextEntry(new ZipEntry(name));
                var bytes = Encoding.UTF8.GetBytes(text);
                output.Write(bytes, 0, bytes.Length);
            }
            Add("UABC/xml/config.xml", $"<course><code>UABC</code><locale>en-US</locale><version>{version}</version><library>Safety</library></course>");
            Add("UABC/xml/pages/page1.xml", "<page/>");
            Add("UABC/locale/en-US/audio.txt", "audio");
            // This file sits outside xml/ and locale/; the unpack test checks that it is not
            // installed.
            Add("UABC/readme.txt", "not installed");
            return zip;
        }

        [Fact]
        public void Config_is_read_from_the_password_protected_package()
        {
            using var temp = new TempFolder();

            // Only the config.xml under xml/ is parsed, giving an XmlDocument whose code and
            // version come from the string built in MakePackage.
            var config = CompressionUtils.GetConfigXML(MakePackage(temp, "2.1.0"), Password);

            Assert.Equal("UABC", config.GetElementsByTagName("code")[0].InnerText);
            Assert.Equal("2.1.0", config.GetElementsByTagName("version")[0].InnerText);
        }

        [Fact]
        public void Config_cannot_be_read_with_a_wrong_password()
        {
            using var temp = new TempFolder();

            // ThrowsAny accepts ZipException or any subclass of it.
            Assert.ThrowsAny<ZipException>(() => CompressionUtils.GetConfigXML(MakePackage(temp, "2.1.0"), "wrong"));
        }

        [Fact]
        public void Course_is_unpacked_into_its_locale_folders_replacing_only_that_locale()
        {
            using var temp = new TempFolder();
            var zip = MakePackage(temp, "2.1.0");
            // These earlier files stand for an older install. The en-US ones must be removed, and
            // the fr-FR ones must survive.
            temp.Write("content/UABC/xml_en-US/old.xml", "old");
            temp.Write("content/UABC/locale/en-US/old.txt", "old");
            temp.Write("content/UABC/xml_fr-FR/config.xml", "fr");
            temp.Write("content/UABC/locale/fr-FR/audio.txt", "fr");

            // The locale is passed as "en_US", yet the folders produced are named en-US.
            Assert.True(CompressionUtils.ExtractAlchemyCourse(zip, Password, temp.Combine("content"), "UABC", "en_US"));

            var course = temp.Combine("content", "UABC");
            // The package's xml/ tree lands in xml_en-US, subfolders included, while locale/en-US
            // keeps its path.
            Assert.Contains("<version>2.1.0</version>", File.ReadAllText(Path.Combine(course, "xml_en-US", "config.xml")));
            Assert.True(File.Exists(Path.Combine(course, "xml_en-US", "pages", "page1.xml")));
            Assert.Equal("audio", File.ReadAllText(Path.Combine(course, "locale", "en-US", "audio.txt")));
            Assert.False(File.Exists(Path.Combine(course, "xml_en-US", "old.xml")));
            Assert.False(File.Exists(Path.Combine(course, "locale", "en-US", "old.txt")));
            Assert.False(File.Exists(Path.Combine(course, "readme.txt")));
            Assert.True(File.Exists(Path.Combine(course, "xml_fr-FR", "config.xml")));
            Assert.True(File.Exists(Path.Combine(course, "locale", "fr-FR", "audio.txt")));
        }

        [Fact]
        public void A_package_that_cannot_be_unpacked_is_reported_not_thrown()
        {
            using var temp = new TempFolder();

            // A wrong password makes ExtractAlchemyCourse return false instead of throwing, and no
            // config is left behind.
            Assert.False(CompressionUtils.ExtractAlchemyCourse(MakePackage(temp, "2.1.0"), "wrong", temp.Combine("content"), "UABC", "en-US"));
            Assert.False(File.Exists(temp.Combine("content", "UABC", "xml_en-US", "config.xml")));
        }
    }
}
