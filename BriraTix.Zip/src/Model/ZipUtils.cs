using BriraTix.Core.Interface;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace BriraTix.Zip.Model
{
    public class ZipUtils : IZipUtils
    {
        public bool CheckIfZipIsValid(string zipPath)
        {
            // Validações básicas
            if (!File.Exists(zipPath)) return false;
            try
            {
                // Opening the archive reads its central directory, which is enough to reject a
                // damaged or non-zip file; entry contents are not checked.
                using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                {
                    // Este método lançará uma exceção se o arquivo não for um zip válido
                }
                return true;
            }
            catch
            {
                // Retorna falso se uma exceção for lançada (quer dizer que não é um zip válido
                return false;
            }
        }

        public static void ExtractToTarget(string filePath, string targetPath)
        {
            // The final true overwrites existing files, which matters because folders kept for
            // subtitles may already hold files with the same names.
            ZipFile.ExtractToDirectory(filePath, targetPath, true);
        }

        public static void ExtractXMLAndLocaleFiles(string filePath, string xmlFolder, string targetPath)
        {
            using (var archive = ZipFile.OpenRead(filePath))
            {
                // o nome da pasta base do pacote: the first entry's first path segment, whether that
                // entry is the folder itself or a file in it
                var basePackFolderName = archive.Entries.ElementAt(0).FullName.Split('/')[0];

                //// Extrai todos os arquivos da pasta xml e também da pasta locale
                foreach (var entry in archive.Entries)
                {
                    string relativePath;
                    string entryBaseFolder;
                    // descompacta arquivos de locale e xml, que são importantes serem descompactados apenas
                    // na inicialização do player

                    // haverá casos em que a pasta xml vai ficar num determinado lugar e o player precisa procurar isso
                    if (entry.FullName.StartsWith(basePackFolderName + "/xml/"))
                    {
                        // Entries under the package's xml folder are moved into xmlFolder under
                        // targetPath, e.g. "Pack/xml/a.xml" with xmlFolder "data" becomes
                        // "targetPath/data/a.xml".
                        relativePath = entry.FullName.Replace(basePackFolderName + "/xml/", xmlFolder + "/");
                        entryBaseFolder = Path.Combine(targetPath, xmlFolder);
                    }
                    else if (entry.FullName.StartsWith(basePackFolderName + "/locale/"))
                    {
                        relativePath = entry.FullName.Replace(basePackFolderName + "/locale/", "locale/");
                        entryBaseFolder = Path.Combine(targetPath, "locale");
                    }
                    else
                    {
                        continue;
                    }

                    var destinationFilePath = Path.Combine(targetPath, relativePath);
                    // Throws before anything is written when an entry name such as "../" would
                    // resolve outside the xml or locale folder.
                    EnsureInsideFolder(entryBaseFolder, destinationFilePath);

                    // An empty Name means the entry is a folder, which is created instead of
                    // extracted.
                    if (!string.IsNullOrEmpty(entry.Name))
                    {
                        // Cria a pasta do arquivo se não existir
                        var parentDirectory = Path.GetDirectoryName(destinationFilePath);
                        if (!string.IsNullOrEmpty(parentDirectory))
                        {
                            Directory.CreateDirectory(parentDirectory);
                        }

                        // Extrai o arquivo
                        entry.ExtractToFile(destinationFilePath, true);
                    }
                    else
                    {
                        // Cria o diretório se não existir
                        if (!Directory.Exists(destinationFilePath))
                        {
                            Directory.CreateDirectory(destinationFilePath);
                        }
                    }
                }
            }
        }

        private static void EnsureInsideFolder(string baseFolder, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // A separator is added to the entry path too, so a folder entry equal to the base
            // itself passes while a sibling like "localeX" does not match "locale\".
            var fullPath = Path.GetFullPath(path) + Path.DirectorySeparatorChar;
            // The comparison ignores case because Windows paths are case-insensitive.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Archive entry is outside the destination directory: " + path);
            }
        }

        public static void ExtractToTargetByFile(string filePath, string targetPath)
        {
            using (var archive = ZipFile.OpenRead(filePath))
            {
                // Extrai todos os arquivos do pacote
                foreach (var entry in archive.Entries)
                {
                    var destinationFilePath = Path.Combine(targetPath, entry.FullName);
                    // The check runs against targetPath itself, so any entry may land anywhere
                    // inside it but never above it.
                    EnsureInsideFolder(targetPath, destinationFilePath);

                    if (!string.IsNullOrEmpty(entry.Name))
                    {
                        // Cria a pasta do arquivo se não existir
                        var parentDirectory = Path.GetDirectoryName(destinationFilePath);
                        if (!string.IsNullOrEmpty(parentDirectory))
                        {
                            Directory.CreateDirectory(parentDirectory);
                        }

                        // Extrai o arquivo
                        entry.ExtractToFile(destinationFilePath, true);
                    }
                    else
                    {
                        // Cria o diretório se não existir
                        if (!Directory.Exists(destinationFilePath))
                        {
                            Directory.CreateDirectory(destinationFilePath);
                        }
                    }
                }
            }
        }
    }
}
