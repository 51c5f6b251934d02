// Plain stand-in for the WPF Toolkit's Chart and ColumnSeries (System.Windows.Controls.DataVisualization.Toolkit):
// a chart is a panel its series lie in; a column series draws one bar per item, as tall as the item's
// dependent value (read as a percentage), labelled with its independent value. No axes, legend or palette.
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>Holds its series, one over the other.</summary>
    public class Chart : Grid
    {
    }

    /// <summary>One bar per item of ItemsSource.</summary>
    public class ColumnSeries : ItemsControl
    {
        /// <summary>Property path of the item's label.</summary>
        public string IndependentValuePath { get; set; }

        /// <summary>Property path of the item's value, 0 to 100.</summary>
        public string DependentValuePath { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
            ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel.VisualTree.SetValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);

            var column = new FrameworkElementFactory(typeof(StackPanel));
            column.SetValue(MarginProperty, new Thickness(8, 0, 8, 0));
            column.SetValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);

            var value = new FrameworkElementFactory(typeof(TextBlock));
            value.SetBinding(TextBlock.TextProperty, new Binding(DependentValuePath) { StringFormat = "{0:0}%" });
            value.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            column.AppendChild(value);

            var bar = new FrameworkElementFactory(typeof(Rectangle));
            bar.SetValue(WidthProperty, 40.0);
            bar.SetValue(Shape.FillProperty, Brushes.RoyalBlue);
            bar.SetBinding(HeightProperty, new Binding(DependentValuePath) { Converter = new TimesTwo() });
            column.AppendChild(bar);

            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetBinding(TextBlock.TextProperty, new Binding(IndependentValuePath));
            label.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            column.AppendChild(label);

            ItemTemplate = new DataTemplate { VisualTree = column };
        }

        /// <summary>A percentage as a bar height: 100 % is 200 units.</summary>
        private sealed class TimesTwo : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture)
                => System.Convert.ToDouble(value) * 2;

            public object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture)
                => throw new NotSupportedException();
        }
    }
}
