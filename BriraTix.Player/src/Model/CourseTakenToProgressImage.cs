/*
 * WPF value converter for a course-taken flag: true yields a fixed battery icon image source and
 * null or false yields an empty string; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace BriraTix.Player.Model;
public class CourseTakenToProgressImage : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        Image image = new Image();

        // A non-null value that is not a bool makes the cast throw InvalidCastException.
        if ((value == null) || !(bool)value)
        {
            return string.Empty;
        }

        // The pack URI points into the BriraTix.Shell assembly's resources, so that assembly must
        // be loadable at run time.
        image.Source = new BitmapImage(new Uri("pack://application:,,,/BriraTix.Shell;component/Images/Icons-24/battery unknown-24.png"));
            
        return image.Source;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
