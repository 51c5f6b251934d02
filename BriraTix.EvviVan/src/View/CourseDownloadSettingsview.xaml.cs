using BriraTix.Core.Interface;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.EvviVan.View;

public partial class CourseDownloadSettingsView : UserControl
{
    // maximum number an inputted minute value should not exceed
    const int maxMinuteInput = 59;
    // maximum number an 12 hour time value should not exceed
    const int maxHourInput = 12;
    // leading zero constant character
    const char LEADING_ZERO = '0';

    public CourseDownloadSettingsView(ICourseDownloadSettingsViewModel viewModel)
    {
        this.InitializeComponent();
        this.DataContext = viewModel;
    }

    /// <summary>
    /// handler for preview text input in the start and end hour time fields
    /// </summary>
    private void PreviewTextboxInputHours(object sender, TextCompositionEventArgs e)
    {
        // A character is refused if it holds a non-digit, or if appending it to unselected text
        // exceeds 12. For example, '1' then '3' gives 13 and is refused; '1' then '2' passes.
        Regex regex;
        regex = new Regex(@"[^0-9]+");

        TextBox textBox = sender as TextBox;
        string stringValue = textBox.Text;

        //12 is a magic number we should not exceed throughout this logic as input values are represented by number which are >= 1 and <= 12.

        e.Handled = regex.IsMatch(e.Text) || (((textBox.SelectionLength == 0) && !stringValue.Equals(System.String.Empty)) && (Int32.Parse(stringValue + e.Text) > maxHourInput));
    }

    /// <summary>
    /// handler for preview text input in the start and end minutes time fields
    /// </summary>
    private void PreviewTextboxInputMinutes(object sender, TextCompositionEventArgs e)
    {
        Regex regex;
        regex = new Regex(@"[^0-9]+");

        TextBox textBox = sender as TextBox;
        string stringValue = textBox.Text;

        // With the caret at the start, the typed digit goes before the existing text. For example,
        // existing '5' plus typed '6' gives 65, which is refused.
        if (textBox.CaretIndex == 0 && !stringValue.Equals(System.String.Empty))
        {
            string inputFromEvent = e.Text;
            //59 is a magic number we should not exceed throughout this logic as input values are represented by number which are >= 0 and <= 59.

            e.Handled = regex.IsMatch(e.Text) || (((textBox.SelectionLength == 0) && !stringValue.Equals(System.String.Empty)) && (Int32.Parse(inputFromEvent + stringValue) > maxMinuteInput));
        }
        else
        {
            // Otherwise the digit is appended. '5' then '9' gives 59 and is kept; '6' then '0'
            // gives 60 and is refused.
            e.Handled = regex.IsMatch(e.Text) || (((textBox.SelectionLength == 0) && !stringValue.Equals(System.String.Empty)) && (Int32.Parse(stringValue + e.Text) > maxMinuteInput));
        }
    }

    /// <summary>
    /// fires when focus leaves the text box for minutes of the time field
    /// if value is not 01, 02, 03 and so on, insert/prepend 0 to beginning of the text minutes field
    /// </summary>
    private void TbTimeMinute_LostFocus(object sender, RoutedEventArgs e)
    {
        TextBox textBox = sender as TextBox;
        // A lone digit gets a zero prefix, so '5' becomes '05'. Empty text stays empty.
        if (textBox.Text.Length == 1)
        {
            textBox.Text = LEADING_ZERO + textBox.Text;
        }
    }

    /// <summary>
    /// fires when focus leaves the text box for hours of the time field
    /// if value is not 1, 2, 3 and so on (ie. starts with non-zero) leave it as is
    /// else remove the leading zero from the value
    /// </summary>
    private void TbTimeHour_LostFocus(object sender, RoutedEventArgs e)
    {
        TextBox textBox = sender as TextBox;
        // MaxLength is 2, so keeping only the second character drops nothing: '07' becomes '7'.
        if (textBox.Text.Length > 1 && textBox.Text[0] == LEADING_ZERO)
        {
            textBox.Text = textBox.Text.Substring(1, 1);
        }
    }
}
