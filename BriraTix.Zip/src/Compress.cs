/*
 * Rebuilds the staging folder and its zip from scratch on each Execute. The install's DataPath is
 * read from the registry, and the previous staging folder and zip are removed. A fixed list of
 * files is copied in, along with the top-level files of LOGS, and the folder is then zipped.
 * Execute ignores its argument, CanExecute always returns true, and CanExecuteChanged is never
 * raised.
 */
using System;
using System.IO;
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using BriraTix.Zip.Model;
using BriraTix.Core.Model;

namespace BriraTix.Zip
{
    /// <summary>
    /// Collects client settings files and logs from the registry DataPath into
    /// QUATETRO_ARCHIVE\CLIENT_CONFIGS, then zips that folder to CLIENT_CONFIG.zip beside it.
    /// </summary>
    public class Compress : ICompress, ICommand
    {
        /// <summary>
        /// Path of the staging folder; it stays null until an Execute call finds the registry key.
        /// </summary>
        public string subFolder;

        #region Command

        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object vm)
        {

            RegistryKey alchemy = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Alchemy Systems\QUATETRO");
            // When the key is absent Execute does nothing and reports nothing.
            if (alchemy != null)
            {
                // determine data path
                string datapath = alchemy.GetValue("DataPath").ToString();

                string archivepath = datapath + "\\QUATETRO_ARCHIVE";

                //first deleting the directories and files to be zipped..
                
                if (Directory.Exists(archivepath + "\\CLIENT_CONFIGS"))
                {
                    // Only files are removed first, because Directory.Delete without the recursive
                    // flag needs an empty folder.
                    DirectoryInfo di = new DirectoryInfo(archivepath + "\\CLIENT_CONFIGS");

                    foreach (FileInfo fi in di.GetFiles())
                    {
                        fi.Delete();
                    }
                    Directory.Delete(archivepath + "\\CLIENT_CONFIGS");
                }


                string filepath = archivepath + "\\CLIENT_CONFIG.zip";

                // ZipFile.CreateFromDirectory throws if the destination zip already exists, so the
                // old zip is removed here.
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }

                subFolder = Path.Combine(archivepath, "CLIENT_CONFIGS");

                // This also creates QUATETRO_ARCHIVE when it does not exist yet.
                Directory.CreateDirectory(subFolder);

                // Copy the CLIENT CONFIG FILES TO BE ZIPPED..

                if (File.Exists(datapath + "\\quatetro_specific.xml"))
                {
                    // Copy without overwrite is enough here because the folder was just recreated
                    // empty.
                    File.Copy(datapath + "\\quatetro_specific.xml", subFolder + "\\quatetro_specific.xml");
                }
                if (File.Exists(datapath + "\\quatetro_admin_tabs.xml"))
                {
                    File.Copy(datapath + "\\quatetro_admin_tabs.xml", subFolder + "\\quatetro_admin_tabs.xml");
                }
                if (File.Exists(datapath + "\\RF_CODES.txt"))
                {
                    File.Copy(datapath + "\\RF_CODES.txt", subFolder + "\\RF_CODES.txt");
                }
                if (File.Exists(datapath + "\\quatetro.dbf"))
                {
                    File.Copy(datapath + "\\quatetro.dbf", subFolder + "\\quatetro.dbf");
                }
                if (Directory.Exists(datapath + "\\LOGS"))
                {
                    DirectoryInfo source = new DirectoryInfo(datapath + "\\LOGS");
                    DirectoryInfo Target = new DirectoryInfo(subFolder);
                    // Log files land flat in the same folder as the configs.
                    CopyAll(source, Target);
                }

                // The zip sits in archivepath, outside the folder being zipped, so it never
                // contains itself; this overload stores the folder's contents without the folder
                // name.
                System.IO.Compression.ZipFile.CreateFromDirectory(archivepath + "\\CLIENT_CONFIGS", archivepath + "\\CLIENT_CONFIG.zip");
                
            }

        }

        /// <summary>
        /// Copies only the top-level files, with overwrite, so a log file named like an already
        /// copied config file replaces it; subfolders are not copied.
        /// </summary>
        private static void CopyAll(DirectoryInfo source, DirectoryInfo Target)
        {

            foreach (FileInfo fi in source.GetFiles())
                fi.CopyTo(Path.Combine(Target.ToString(), fi.Name), true);

        }
        #endregion
    }
}
