/*
 * Turns an enum value into display text, using the member's first custom attribute as a
 * DescriptionAttribute when it has any and the member name when it has none; conversion back is
 * not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Toolbox.Converters
{
    internal class EnumDescriptionConverter : IValueConverter
    {
        public static string GetEnumDescription(Enum enumObj)
        {
            if (enumObj == null)
            {
                return null;
            }

            // The field is found by the value's ToString name, so the lookup works on the single
            // named member that matches the value.
            object[] attrib = enumObj.GetType().GetField(enumObj.ToString()).GetCustomAttributes(false);

            if (attrib.Length == 0)
                return enumObj.ToString();
            else
                return (attrib[0] as DescriptionAttribute).Description;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding value casts to a null Enum and reaches the null check in
            // GetEnumDescription, which returns null.
            return GetEnumDescription((Enum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
