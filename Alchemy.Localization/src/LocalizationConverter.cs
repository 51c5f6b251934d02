using System;
using System.Globalization;
using System.Windows.Data;

namespace Alchemy.Localization
{
    /// <summary>
    /// This is a class that provides a convert function that will always return the localized
    /// message for the given token
    /// </summary>
    public class LocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding parameter is the lookup key and the bound value is ignored, so the same
            // key always gives the same text for the current culture.
            return Translations.GetText(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Translated text is one-way display only, so nothing is written back to the source.
            return null;
        }
    }
}
