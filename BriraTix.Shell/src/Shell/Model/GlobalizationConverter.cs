using System;
using System.Globalization;
using System.Windows.Data;
using BriraTix.Core.Interface;

namespace BriraTix.Shell.Model
{
    /// <summary>
    /// Binding converter: a message key (the converter parameter, else the bound value) becomes its
    /// text in the current language.
    /// </summary>
    public class GlobalizationConverter : IValueConverter
    {
        private readonly ILocalizationService _localizationService;

        public GlobalizationConverter(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = (parameter ?? value)?.ToString();
            return string.IsNullOrEmpty(key) ? string.Empty : _localizationService.GetLocalizedString(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
