/*
 * Replaces the stored parent courses with the ones from the REST API and reads them back. SaveToDb
 * clears translated parents and parents, builds a Parent with its translations for each incoming
 * course, and saves them all in one repository call; GetParentCourses returns the stored parents
 * with their courses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Alchemy.RestApi.Models;
using Alchemy.RestApi.Interfaces;


namespace BriraTix.Course.Model
{
    public class DbParent : ObservableObject, IDbParent
    {
        private readonly IParentRepository _parentRepository;
        private readonly ICustomLogger _customLogger;

        public DbParent(IParentRepository parentRepository, ICustomLogger customLogger)
        {
            _parentRepository = parentRepository;
            _customLogger = customLogger;
        }

        public void SaveToDb(IEnumerable<IParentCourse> parentCoursesFromRestApi)
        {
            try
            {
                // Translation rows, which carry a ParentID, are cleared before the parent rows.
                _parentRepository.DeleteAllTranslatedParents();
                _parentRepository.DeleteAllParents();

                var parentsToSave = new List<Parent>();

                foreach (var parentCourseFromRestApi in parentCoursesFromRestApi)
                {
                    var parentToSave = new Parent
                    {
                        ParentID = parentCourseFromRestApi.id,
                        ParentCode = parentCourseFromRestApi.code,
                        ParentName = parentCourseFromRestApi.name,
                        IsCompanySpecific = Convert.ToInt32(parentCourseFromRestApi.company_specific),
                    };
                    // The parent is listed before its translations are filled in; they go into its
                    // TranslatedParents collection, which the listed parent shares, so they are
                    // saved with it.
                    parentsToSave.Add(parentToSave);
                    foreach (Translation translatedName in parentCourseFromRestApi.translated_names)
                    {
                        var translatedParentCourse = new TranslatedParents()
                        {
                            Name = translatedName.name,
                            Locale = translatedName.locale,
                            ParentID = parentCourseFromRestApi.id
                        };
                        parentToSave.TranslatedParents.Add(translatedParentCourse);
                    }

                }

                // All parents and their translations are saved in one call; a failure before this
                // leaves the parent tables empty, and the catch logs it and passes it on.
                _parentRepository.SaveParents(parentsToSave);
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
                throw;
            }
        }

        public ObservableCollection<Parent> GetParentCourses()
        {
            // Returns every stored parent with its courses as an observable collection, with no
            // filtering or sorting.
            return _parentRepository.GetAllParentsIncludeCourses().ToObservableCollection();
        }
    }
}
