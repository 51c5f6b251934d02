/*
 * Copies course categories from the REST service into the local store and back onto a bindable
 * object. SaveToDb first builds the full list of Alchemy.Player CourseCategory entities, attaching
 * translations only to categories that have an id. Only then does it clear the repository and
 * write that list. PopulateFromEntity reads one stored entity's id, name and order back onto this
 * object.
 */
using System;
using System.Collections.Generic;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    /// <summary>
    /// Id, Name and Order are plain auto-properties, so setting them raises no change notification
    /// even though the class is observable.
    /// </summary>
    public class DbCategory : ObservableObject, IDbCategory
    {
        private readonly ICourseRepository _courseRepository;
        private readonly ICustomLogger _customLogger;

        public long Id { get; set; }

        public string Name { get; set; }

        public long? Order { get; set; }

        public DbCategory(ICourseRepository courseRepository, ICustomLogger customLogger)
        {
            _courseRepository = courseRepository;
            _customLogger = customLogger;
        }

        /// <summary>
        /// Replaces all stored categories and their translations with the service's list; any
        /// exception is logged and passed on, and the store may be left emptied.
        /// </summary>
        public void SaveToDb(IEnumerable<ICategory> categoriesFromRestApi)
        {
            try
            {
                var courseCategoryList = new List<CourseCategory>();

                foreach (ICategory courseCategory in categoriesFromRestApi)
                {
                    // Name and order are copied from the service item unchanged; the fully
                    // qualified type is the same CourseCategory the list holds.
                    var courseCat = new Alchemy.Player.Domain.CourseCategory {Name = courseCategory.name, Order = courseCategory.order};

                    // Without an id the category keeps the entity's default id and gets no
                    // translations.
                    if (courseCategory.id != null) 
                        courseCat.Id = (long)courseCategory.id;

                    courseCategoryList.Add(courseCat);

                    // A category without a translation list is stored without translations.
                    if (courseCategory.translated_names == null)
                        continue;

                    foreach (var translation in courseCategory.translated_names)
                    {
                        if (courseCategory.id != null)
                        {
                            var translatedCourseCategory = new Alchemy.Player.Domain.TranslatedCourseCategory
                            {
                                CourseCategoryId = (long) courseCategory.id,
                                Name = translation.name,
                                Locale = translation.locale,
                            };

                            // Translations are attached to their parent entity rather than
                            // gathered separately, so they reach the repository only through
                            // courseCategoryList.
                            courseCat.TranslatedCourseCategories.Add(translatedCourseCategory);    
                        }
                    }
                }

                // The list is complete before anything is deleted, so a failure while reading the
                // service items leaves the existing categories in place; only a failure in these
                // two calls can leave the store emptied.
                _courseRepository.DeleteAllCategoriesIncludingTranslations();
                _courseRepository.AddCategoriesIncludingTranslations(courseCategoryList);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Copies only id, name and order; the entity's translations are not read.
        /// </summary>
        public void PopulateFromEntity(Alchemy.Player.Domain.CourseCategory c)
        {
            Name = c.Name;
            Id = c.Id;
            Order = c.Order;
        }

    }
}
