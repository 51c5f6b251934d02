using Alchemy.InstallShield.Helper;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Xml;

namespace Alchemy.InstallShield.ContentInstaller;

/// <summary>
/// Reads and unpacks the password-protected course packages. A package holds one base folder with
/// "xml/" (config.xml and the course data) and "locale/&lt;locale&gt;/"; it is unpacked into
/// destDir\&lt;code&gt;\xml_&lt;locale&gt; and destDir\&lt;code&gt;\locale, the layout the player reads.
/// </summary>
public static class CompressionUtils
{
    /// <summary>
    /// Loads the package's xml/config.xml; throws when the package has none.
    /// </summary>
    public static XmlDocument GetConfigXML(string zipFile, string password)
    {
        using (var zip = new ZipFile(zipFile) { Password = password })
        {
            var entry = zip.GetEntry(GetBasePackFolderName(zip) + "/xml/config.xml")
                ?? throw new FileNotFoundException("The package holds no xml/config.xml.", zipFile);

            var configXml = new XmlDocument();
            using (var stream = zip.GetInputStream(entry))
            {
                configXml.Load(stream);
            }
            return configXml;
        }
    }

    /// <summary>
    /// Replaces this locale's folders of the course with the package's; other locales already
    /// installed stay. Returns false, after logging, when the package cannot be unpacked.
    /// </summary>
    public static bool ExtractAlchemyCourse(string zipFile, string password, string destDir, string courseCode, string localeCode)
    {
        // A locale such as en_US becomes en-US, as the player names its locale folders.
        var locale = localeCode.Replace("_", "-");
        var xmlFolder = "xml_" + locale;
        var modulesPath = Path.Combine(destDir, courseCode);

        try
        {
            if (!Directory.Exists(modulesPath))
            {
                Directory.CreateDirectory(Path.Combine(modulesPath, "locale"));
            }
            else
            {
                DeleteFolder(Path.Combine(modulesPath, xmlFolder));
                DeleteFolder(Path.Combine(modulesPath, "locale", locale));
            }

            using (var zip = new ZipFile(zipFile) { Password = password })
            {
                var basePackFolderName = GetBasePackFolderName(zip);

                foreach (ZipEntry entry in zip)
                {
                    string relativePath;
                    if (entry.Name.StartsWith(basePackFolderName + "/xml/"))
                    {
                        relativePath = xmlFolder + "/" + entry.Name.Substring(basePackFolderName.Length + "/xml/".Length);
                    }
                    else if (entry.Name.StartsWith(basePackFolderName + "/locale/"))
                    {
                        relativePath = entry.Name.Substring(basePackFolderName.Length + 1);
                    }
                    else
                    {
                        continue;
                    }

                    var destinationPath = Path.GetFullPath(Path.Combine(modulesPath, relativePath));
                    if (!destinationPath.StartsWith(Path.GetFullPath(modulesPath) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Archive entry is outside the destination directory: " + entry.Name);
                    }

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(destinationPath);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                    using (var input = zip.GetInputStream(entry))
                    using (var output = File.Create(destinationPath))
                    {
                        input.CopyTo(output);
                    }
                }
            }

            FileUtils.GrantAccessToDirectory(modulesPath);
            return true;
        }
        catch (Exception ex)
        {
            EventLogging.LogException($"Failed to extract {zipFile}: {ex}");
            return false;
        }
    }

    /// <summary>
    /// The package's base folder is the first part of its first entry's name.
    /// </summary>
    private static string GetBasePackFolderName(ZipFile zip)
    {
        var firstEntryName = zip[0].Name;
        var slash = firstEntryName.IndexOf('/');
        return slash < 0 ? firstEntryName : firstEntryName.Substring(0, slash);
    }

    private static void DeleteFolder(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
    }
}
