/*
 * Registers creator-made courses from the repository whose name is not empty. Each course's
 * archive in the client media folder is opened, its config.xml files are extracted into a temp
 * folder that is wiped first, and the config read there replaces the course's entry in the shared
 * creator list. The folder name comes from the archive's first entry, while the list entry is
 * keyed by the database course ID. Each course is handled in its own try, so a failing archive is
 * logged and the remaining courses still register.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;

namespace BriraTix.CourseConfig.Services
{
    public class CreatorCourseRegistrar : ICreatorCourseRegistrar
    {
        private readonly ICourseConfigsXML _courseConfigsXml;
        private readonly ObservableCollection<Icourse_config> _creatorCourseList;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroRegistry _quatetroRegistry;
        private readonly ICourseRepository _courseRepository;

        public CreatorCourseRegistrar(
            IQuatetroConfig quatetroConfig, 
            IQuatetroRegistry quatetroRegistry,
            ICourseRepository courseRepository,
            ICourseConfigsXML courseConfigsXml,
            ICustomLogger customLogger,
            ObservableCollection<Icourse_config> creatorCourseList)
        {
            _quatetroRegistry = quatetroRegistry;
            _courseRepository = courseRepository;
            _courseConfigsXml = courseConfigsXml;
            _customLogger = customLogger;
            _creatorCourseList = creatorCourseList;
        }
        public void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister)
        {
            if (courseIdsToRegister == null) return;

            // Keeps repository courses whose CourseID exactly equals one of the given IDs; the ID
            // list is scanned once per course.
            var courses = 
                _courseRepository.GetCreatorCoursesWithNameNotEmpty()
                    .Where(x => courseIdsToRegister.Any(y => y == x.CourseID));

            foreach (var course in courses)
            {
                UpdateCourseRegistration(course);
            }
        }

        private void UpdateCourseRegistration(Course course)
        {
            // A course with no CourseFiles gives a path ending in the separator, which File.Exists
            // reports as false, so the course is skipped.
            var fileCourse = course.CourseFiles?.Name;
            var linkrCoursePath = _quatetroRegistry.ClientMediaLocation + "\\" + fileCourse;

            if (!File.Exists(linkrCoursePath)) return;
            
            try
            {
                // This registrar's own temp folder is emptied for every course, so it only ever
                // holds the current archive's extracted configs.
                var tempPath = PrepareTempFolder();

                var courseCode = DecompressAndGetCourseCode(linkrCoursePath, tempPath);

                var filesConfigs = Directory.GetFiles(tempPath, "config.xml", SearchOption.AllDirectories);

                if (!filesConfigs.Any()) return;

                if (!File.Exists(filesConfigs.First())) return;

                // The config is read from the folder named by the first archive entry. For
                // example, the entry "ABC/locale/" gives TEMP\Alchemy\CreatorConfigs\ABC.
                var filepath = tempPath + "\\" + courseCode;

                var courseConfig = _courseConfigsXml.ReadConfig(false, filepath);

                // The code read from the XML is overwritten with the database ID. The lookup below
                // therefore matches on CourseID with an ordinal, case-sensitive comparison.
                courseConfig.Code = course.CourseID;

                var courseRegistered = _creatorCourseList.FirstOrDefault(p => p.Code == course.CourseID);

                if (courseRegistered != null)
                {
                    _creatorCourseList.Remove(courseRegistered);
                }

                _creatorCourseList.Add(courseConfig);
                
                // Runs only after the list entry is in place, so if this throws, the exception is
                // logged but the new entry stays in the list.
                _courseRepository.SetLaunchFileToFirstCourseFile(courseCode, courseConfig.Code);
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
            }
        }

        private static string PrepareTempFolder()
        {
            // A folder of its own under TEMP\Alchemy, where course downloads wait to be moved.
            var basedir = (Environment.GetEnvironmentVariable("TEMP") + "\\Alchemy\\CreatorConfigs");

            if (!Directory.Exists(basedir)) //verify path to create a subfolder                
            {
                Directory.CreateDirectory(basedir);
            }

            DirectoryInfo di = new DirectoryInfo(basedir);

            // Files and subfolders left from the previous course are deleted. A locked file throws
            // here, and the caller's try logs it and skips that course.
            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }
            di.Refresh();
            foreach (DirectoryInfo directory in di.GetDirectories())
            {
                directory.Delete(true);
            }
            
            return basedir;
        }

        public static string DecompressAndGetCourseCode(string creatorFilePath, string temporalDir)
        {
            using (var archive = ZipFile.OpenRead(creatorFilePath))
            {
                // ElementAt(0) throws on an empty archive. Only an exact trailing "/locale/" is
                // cut, so "ABC/locale/" gives "ABC", while any other first entry name is returned
                // unchanged.
                var courseCode = archive.Entries.ElementAt(0).FullName;
                if (courseCode.EndsWith("/locale/"))
                {
                    courseCode = courseCode.Substring(0, courseCode.Length - "/locale/".Length);
                }

                var baseDir = Path.GetFullPath(temporalDir);
                // The trailing separator makes the prefix check reject sibling folders. Without
                // it, C:\T\CreatorConfigs2\x would pass a check against C:\T\CreatorConfigs.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }

                // Only entries whose file name is exactly "config.xml" (case-sensitive) are
                // extracted, each under its full archive path and overwriting any earlier copy.
                foreach (var entry in archive.Entries.Where(e => e.Name.Equals("config.xml")))
                {
                    var destinationPath = Path.GetFullPath(Path.Combine(baseDir, entry.FullName));
                    // An entry such as "../x/config.xml" resolves outside the base folder and
                    // stops the extraction with an IOException; entries already written stay on
                    // disk.
                    if (!destinationPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Archive entry is outside the target directory: " + entry.FullName);
                    }

                    string dirpath = Path.GetDirectoryName(destinationPath);
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }

                    entry.ExtractToFile(destinationPath, true);
                }

                return courseCode;
            }
        }

    }
}
