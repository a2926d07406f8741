/*
 * Collects Xamarin.Forms binding converters: two string-blankness tests exposed as shared
 * instances, a two-way mapping between bool and a pair of strings, and a delegate-backed
 * ValueConverter with a typed generic wrapper. ValueConverter<V, W> casts the incoming object to V
 * or W and hands it to the non-generic base, which stores the delegates and throws
 * NotSupportedException for any direction left unset.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Shared.Utils
{
    public class NotNullOrWhitespaceToBoolConverter : IValueConverter
    {
        public static NotNullOrWhitespaceToBoolConverter Instance { get; } = new NotNullOrWhitespaceToBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value counts as blank and returns false; a non-string value makes the cast
            // throw InvalidCastException.
            return !string.IsNullOrWhiteSpace((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class NullOrWhitespaceToBoolConverter : IValueConverter
    {
        public static NullOrWhitespaceToBoolConverter Instance { get; } = new NullOrWhitespaceToBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverse of the converter above: true for null, empty or whitespace-only strings.
            return string.IsNullOrWhiteSpace((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    sealed class BoolToStringConverter : IValueConverter
    {
        readonly string m_trueString;
        readonly string m_falseString;

        public BoolToStringConverter(string trueString, string falseString)
        {
            m_trueString = trueString;
            m_falseString = falseString;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool, including null, raises ArgumentException rather than
            // picking a default string.
            if (value is bool)
                return (bool)value ? m_trueString : m_falseString;
            throw new ArgumentException("Expected bool", nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // string.Equals compares ordinally and case-sensitively; when both configured strings
            // are equal the true branch wins.
            if (value is string stringValue)
            {
                if (string.Equals(stringValue, m_trueString))
                    return true;
                if (string.Equals(stringValue, m_falseString))
                    return false;
            }

            throw new ArgumentException("Expected \"" + m_trueString + "\" or \"" + m_falseString + "\"", nameof(value));
        }
    }

    public class ValueConverter : IValueConverter
    {
        /// <summary>
        /// Shared fallback used when a direction has no delegate, so a one-way converter throws if
        /// a binding tries to convert back.
        /// </summary>
        static readonly Func<object, Type, object, CultureInfo, object> notSupported = (value, targetType, parameter, culture) => { throw new NotSupportedException(); };

        readonly Func<object, Type, object, CultureInfo, object> m_convert;
        readonly Func<object, Type, object, CultureInfo, object> m_convertBack;

        public ValueConverter(Func<object, object> convert) : this((value, targetType, parameter, culture) => convert.Invoke(value), notSupported)
        {
        }

        public ValueConverter(Func<object, Type, object, CultureInfo, object> convert) : this(convert, notSupported)
        {
        }

        public ValueConverter(Func<object, object> convert, Func<object, object> convertBack) : this((value, targetType, parameter, culture) => convert.Invoke(value), (value, targetType, parameter, culture) => convertBack.Invoke(value))
        {
        }

        public ValueConverter(Func<object, Type, object, CultureInfo, object> convert, Func<object, Type, object, CultureInfo, object> convertBack)
        {
            // Null delegates are replaced by the fallback, so Convert and ConvertBack never invoke
            // null.
            m_convert = convert ?? notSupported;
            m_convertBack = convertBack ?? notSupported;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_convert.Invoke(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return m_convertBack.Invoke(value, targetType, parameter, culture);
        }
    }

    public class ValueConverter<V, W> : ValueConverter
    {
        /// <summary>
        /// Casts the incoming object to V before calling convert; a null value works for reference
        /// types, but unboxing null into a value-type V throws. ConvertBack stays unsupported.
        /// </summary>
        public ValueConverter(Func<V, W> convert) : base(value => convert.Invoke((V)value))
        {
        }

        public ValueConverter(Func<V, Type, object, CultureInfo, object> convert) : base((value, targetType, parameter, culture) => convert.Invoke((V)value, targetType, parameter, culture))
        {
        }

        /// <summary>
        /// Gives both directions: the binding value is cast to V going forward and to W coming
        /// back, as DialPage does with string to string.
        /// </summary>
        public ValueConverter(Func<V, W> convert, Func<W, V> convertBack) : base(value => convert.Invoke((V)value), value => convertBack.Invoke((W)value))
        {
        }

        public ValueConverter(Func<V, Type, object, CultureInfo, object> convert, Func<W, Type, object, CultureInfo, object> convertBack) : base((value, targetType, parameter, culture) => convert.Invoke((V)value, targetType, parameter, culture), (value, targetType, parameter, culture) => convertBack.Invoke((W)value, targetType, parameter, culture))
        {
        }
    }
}
