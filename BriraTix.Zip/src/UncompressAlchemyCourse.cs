using Alchemy.Player.Domain;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Zip.Model;
using Prism.Events;
using Prism.Ioc;
using System;
using System.IO;
using System.Windows;
using Message = BriraTix.Core.Model.Message;

namespace BriraTix.Zip;
/// <summary>
/// Provides functionality to extract Alchemy course files and their associated resources to a local module folder.
/// </summary>
/// <remarks>This class handles the extraction of Alchemy course packages, including XML and locale-specific
/// files, to the appropriate location in the QUATETRO module directory. It manages file system access, handles large file
/// scenarios, and logs relevant events for troubleshooting. Thread safety is not guaranteed; instances or methods should
/// not be accessed concurrently from multiple threads without external synchronization.</remarks>
public class UncompressAlchemyCourse : IUncompressAlchemyCourse
{
    private readonly ICustomLogger _customLogger;
    private readonly IMessages _msgFile;
    private readonly IQuatetroRegistry _sisReg;
    private readonly IContainerProvider _containerProvider;
    /// <summary>
    /// TEMP\Alchemy is where downloaded course zips are expected, named after the course's
    /// FileName.
    /// </summary>
    private readonly string _tempDir = Environment.GetEnvironmentVariable("TEMP")+ @"\Alchemy";

    public UncompressAlchemyCourse(IContainerProvider containerProvider, ICustomLogger customLogger, IMessages msgFile, IQuatetroRegistry sisReg)
    {
        _containerProvider = containerProvider;
        _customLogger = customLogger;
        _msgFile = msgFile;
        _sisReg = sisReg;
    }

    /// <summary>
    /// Extracts the Alchemy course files and updates the local module folder with the latest course content.
    /// </summary>
    /// <param name="alchemyCourse">An interface representing the Alchemy course to be extracted. Must not be null and must contain valid course information and available zip files.</param>
    /// <returns>true if the course was successfully extracted and files were updated; otherwise, false if the source file was not found
    /// or an error occurred during extraction.</returns>
    public bool ExtractAlchemyCourse(IDbCourse alchemyCourse)
    {
        var modulesFolderName = GetModuleFolder(alchemyCourse.CourseID);
        var modulesFolder = _sisReg.ModuleLocation;
        var modulesPath = Path.Combine(modulesFolder, modulesFolderName);
        var filename = alchemyCourse.FileName;
        var localCode = alchemyCourse.Locales;
        // A locale such as en_US becomes en-US, which gives the folders xml_en-US and
        // locale\en-US.
        localCode = localCode.Replace("_", "-"); // Replace underscore with hyphen for locale code compatibility
        var xmlFolder = "xml_" + localCode;
        // localeFolder is combined with modulesPath, so it sits under the locale folder created
        // for new modules.
        var localeFolder = @"locale\" + localCode;
        var zipDir = Path.Combine(_tempDir, filename);
        var eventAggregator = _containerProvider.Resolve<IEventAggregator>();

        _customLogger.Log("QUATETRO tracker -- Unzipping Alchemy course. filename: " + filename, Category.Info, Priority.High);

        if (File.Exists(zipDir))
        {
            try
            {
                //If the module folder does not exist, create the target directories
                if (!Directory.Exists(modulesPath))
                {
                    Directory.CreateDirectory(modulesPath);
                    Directory.CreateDirectory(Path.Combine(modulesPath, "locale"));
                }

                //otherwise, delete the existing language specific folders
                else
                {
                    // Only the folders for this locale are removed, so other languages already
                    // installed in the module stay in place.
                    DeleteLanguageSpecificFolders(modulesPath, xmlFolder, localeFolder);
                }
                          
                // Access is granted on both the module root and the course folder before
                // extraction writes into them.
                FileUtils.GrantAccessToFile(_containerProvider, _sisReg.ModuleLocation);
                FileUtils.GrantAccessToFile(_containerProvider, modulesPath);

                ZipUtils.ExtractXMLAndLocaleFiles(zipDir, xmlFolder, modulesPath);

                FileUtils.GrantAccessToDirectory(modulesPath, _containerProvider);
                return true;
            }

            //if we get a long path exception then the standale.exe will be shown and user will not be able to access course manually
            catch (PathTooLongException ex)
            {
                _customLogger.LogException(ex);
                var publish = eventAggregator.GetEvent<MessageEvent>();
                var message = new Message();
                message.CreatedDateTime = DateTime.Now;
                message.InformationalMessage = _msgFile.getMessage("CompanySpecificFileLengthErrorMessage");
                message.MessageBoxButton = MessageBoxButton.OK;
                message.MessageBoxImage = MessageBoxImage.Error;
                publish.Publish(message);
            }
            catch (IOException ex)
            {
                _customLogger.LogException(ex);
                _customLogger.Log(ex.GetType().Name + ": The file is locked and cannot be overwritten.",
                                          Category.Exception, Priority.High);
            }
            //log other exceptions
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }

            // This line is reached only after a caught exception, so it is logged even though
            // extraction failed.
            _customLogger.Log("QUATETRO tracker -- After zip.ExtractAll. Alchemy Course file unzipped",
                        Category.Info, Priority.High);
            return false;
        }
        else
        {
            _customLogger.Log("QUATETRO tracker -- Alchemy Course file not found: " + zipDir, Category.Info, Priority.High);

            return false;
        }
    }

    private void DeleteLanguageSpecificFolders(string modulesPath, string xmlFolder, string localeFolder)
    {
        var xmlFolderPath = Path.Combine(modulesPath, xmlFolder);
        var localeFolderPath = Path.Combine(modulesPath, localeFolder);
        if (Directory.Exists(xmlFolderPath))
        {
            Directory.Delete(xmlFolderPath, true);
        }
        if (Directory.Exists(localeFolderPath))
        {
            Directory.Delete(localeFolderPath, true);
        }
    }

    /// <summary>
    /// Only the part before the first dash is kept, for example "ABC-123" gives "ABC". A code with
    /// no dash makes IndexOf return -1, and Substring then throws.
    /// </summary>
    private static string GetModuleFolder(string modulecode)
    {
        //strip off the start of the modulecode
        var dashPosition = modulecode.IndexOf("-", StringComparison.Ordinal);
        return modulecode.Substring(0, dashPosition);
    }
}
