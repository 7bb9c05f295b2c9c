using System;
using System.Globalization;
using System.Linq;
using SharedClasses.DataSource;
using Xamarin.Forms;

namespace SharedClasses.Behaviors
{
    /// <summary>An entry event's arguments to their value: the new text, or whether the entry has focus.</summary>
    public class EntryOptionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case TextChangedEventArgs changed: return changed.NewTextValue;
                case FocusEventArgs focus: return focus.IsFocused;
                default: return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>A switch's toggle to the list's active flag: 1 when on, 0 when off.</summary>
    public class ToggledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isOn;
            if (value is ToggledEventArgs toggled)
            {
                isOn = toggled.Value;
            }
            else
            {
                isOn = value is bool b && b;
            }
            return isOn ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int i && i != 0;
        }
    }

    /// <summary>An image file name (brother.png) to the image embedded as CalroLix.Images.brother.png.</summary>
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? null : ImageSource.FromResource($"CalroLix.Images.{value}", typeof(ImageSourceConverter).Assembly);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A PrinterId to its model text from the synced Printers table.</summary>
    public class PrinterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrinterDataSource.GetPrinters().FirstOrDefault(p => Equals(p.PrinterId, value))?.PrinterDesc ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
