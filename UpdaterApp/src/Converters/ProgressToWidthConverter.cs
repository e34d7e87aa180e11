/*
 * Turns four bound values (available width, current value, range minimum, range maximum) into a
 * bar width, returning 0.0 for missing, non-double or degenerate input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace UpdaterApp.Converters
{
    public class ProgressToWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 4) return 0.0;
            if (!(values[0] is double maxWidth) || !(values[1] is double progress) || !(values[2] is double min) || !(values[3] is double max))
                return 0.0;

            if (max <= min || maxWidth <= 0)
                return 0.0;

            // For example, width 200, value 30 and range 0 to 100 give a ratio of 0.3 and a width
            // of 60; values outside the range clamp to 0 or 200.
            double ratio = (progress - min) / (max - min);
            ratio = Math.Max(0.0, Math.Min(1.0, ratio));
            return maxWidth * ratio;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
