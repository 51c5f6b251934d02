using System;
using System.Globalization;
using System.Windows.Data;

namespace BriraTix.EvviVan.Model
{
    /// <summary>
    /// A learning plan keeps its self-service flag as a number (1 shown, 0 hidden); its check box
    /// shows it as ticked or not.
    /// </summary>
    public class SelfServiceFlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is long flag && flag != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (long?)(value is true ? 1 : 0);
        }
    }
}
