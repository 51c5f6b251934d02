using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Alchemy.Localization
{
    /// <summary>
    /// This class is used to read in the translation file and provide the translated string for
    /// other programs.
    /// </summary>
#pragma warning disable S1118 // Utility classes should not have public constructors
    public static class Translations
#pragma warning restore S1118 // Utility classes should not have public constructors
    {
        #region Fields
        private static readonly Stream TranslationFileStream;
        private static XDocument _document;
        private static string _defaultLocale;
        #endregion Fields

        #region Constructor
        static Translations()
        {
            // The resource name is the default namespace plus the file name, so renaming either
            // changes the lookup.
            TranslationFileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Alchemy.Localization.translations.xml");
            _defaultLocale = "en-us";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets the Default Locale.
        /// </summary>
        public static string DefaultLocale
        {
            // Stored lowercased so it compares directly with the lowercase lang attributes in the
            // file.
            set { _defaultLocale = value.ToLower(); }
        }
        #endregion Properties

        #region Public Functions
        /// <summary>
        /// This function will check for the translated string in the given locale. If the translated
        /// string isn't available for that locale, it will check for the translated string in the default locale. If it isn't
        /// available it will return the string id provided.
        /// </summary>
        /// <param name="id">The token to check for</param>
        /// <param name="uiLocale">
        /// The locale to check for translations first. If it is unavailable then the default locale is checked,
        /// and then the string id is returned.
        /// </param>
        /// <returns>The string</returns>
        public static string GetText(string id, string uiLocale)
        {
            string message = string.Empty;
            if (uiLocale == null)
            {
                uiLocale = _defaultLocale;
            }

            try
            {
                if(_document == null)
                {
                    // The file is parsed on the first call and the same document is reused by
                    // every method in this class.
                    _document = XDocument.Load(TranslationFileStream);
                }

                // The key match is exact and case-sensitive. Only the locale is lowercased, so
                // lang attributes in the file must be lowercase, such as "en-us".
                var stringNode = from level1 in _document.Descendants("STRB")
                               where (string)level1.Attribute("id") == id
                               from level2 in level1.Descendants("STR")
                               where (string)level2.Attribute("lang") == uiLocale.ToLower()
                               select (string)level2.Attribute("text");

                // If a key appears more than once, the first matching entry in document order
                // wins. With no match the result is null.
                message = stringNode.FirstOrDefault();                

                // Empty text counts as untranslated and falls through to the default locale, just
                // like a missing entry.
                if(string.IsNullOrEmpty(message))
                {
                    // This needs no ToLower because _defaultLocale is already lowercase from the
                    // constructor or the setter.
                    stringNode = from level1 in _document.Descendants("STRB")
                               where (string)level1.Attribute("id") == id
                               from level2 in level1.Descendants("STR")
                               where (string)level2.Attribute("lang") == _defaultLocale
                               select (string)level2.Attribute("text");

                    message = stringNode.FirstOrDefault();
                }

                if(string.IsNullOrEmpty(message))
                {
                    // The key itself is the last fallback, so a missing translation shows the key
                    // rather than blank text.
                    message = id;
                }
            }
            catch (System.Exception)
            {

            }
            
            // The file stores line breaks as a backslash followed by n, so "Line1\nLine2" in the
            // file becomes two lines on screen.
            if (message != null && message.Contains("\\n"))
            {
                message = message.Replace("\\n", "\n");
            }

            return message;
        }

        /// <summary>
        /// This function will check for the translated string in the current culture. 
        /// If it isn't available it will return the string id provided.
        /// </summary>
        /// <param name="id">The token to check for</param>
        /// <returns>The string</returns>
        public static string GetText(string id)
        {
            // CurrentCulture.ToString() gives a name such as "en-US", which the query lowercases
            // to "en-us".
            return GetText(id, System.Globalization.CultureInfo.CurrentCulture.ToString());
        }
        /// <summary>
        /// This function will check to see if there are any false translations that are 
        /// not translated and still have null values for translation
        /// </summary>
        /// <returns>True: false translations with null values were found. False: no issues</returns>
        public static bool CheckForBlankFalseTranslations()
        {
            try
            {
                if (_document == null)
                {
                    _document = XDocument.Load(TranslationFileStream);
                }

                // The UnitTestBlankCulture entry is excluded. Only the translate attribute of the
                // first STR with empty text is compared with "false".
                if (_document.Descendants("STRB")
                            .Where(e => (string)e.Attribute("id") != "UnitTestBlankCulture")
                            .SelectMany(e => e.Descendants("STR"), (e, f) => new { e, f })
                            .Where(d => (string)d.f.Attribute("text") == "")
                            .Select(d => (string)d.f.Attribute("translate")).FirstOrDefault() == "false")
                {
                    return true;
                }
            }
            catch (System.Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// This function will check to see if there are any duplicate string names in the translation file. 
        /// Which is allowed to happen, but shouldn't. 
        /// </summary>
        /// <returns>List of duplicate string names or empty list if no issues found.</returns>
        public static System.Collections.Generic.List<string> CheckForDuplicateNames()
        {
            System.Collections.Generic.List<string> duplicateList = new System.Collections.Generic.List<string>();
            try
            {
                if (_document == null)
                {
                    _document = XDocument.Load(TranslationFileStream);
                }
                // Each repeated key is listed once, however many times it repeats. For example,
                // three entries named "Save" give a single "Save".
                duplicateList = _document.Descendants("STRB")
                        .Select(d => (string)d.Attribute("id"))
                        .GroupBy(x => x)
                        .Where(g => g.Count() > 1)
                        .Select(y => y.Key)
                        .ToList();
            }
            catch (System.Exception)
            {

            }
            return duplicateList;                       
        }
        /// <summary>
        /// This function will check to see if there are any string names that have whitespace
        /// in them.
        /// </summary>
        /// <returns>List of names with whitespaces or empty list of no issues found.</returns>
        public static System.Collections.Generic.List<string> CheckForWhiteSpaceNames()
        {
            System.Collections.Generic.List<string> whitespaceList = new System.Collections.Generic.List<string>();
            try
            {
                if (_document == null)
                {
                    _document = XDocument.Load(TranslationFileStream);
                }

                var stringIDs = from e in _document.Descendants("STRB")
                                select (string)e.Attribute("id");

                // Only the space character is checked. Tabs and other whitespace are not reported.
                whitespaceList.AddRange(from id in stringIDs
                                        where id.Contains(" ")
                                        select id);            
            }
            catch (System.Exception)
            {

            }
            return whitespaceList;
        }
        #endregion
    }
}
