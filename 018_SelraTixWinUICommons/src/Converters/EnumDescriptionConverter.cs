/*
 * Shows an enum value as the text of its Description attribute and falls back to the member name
 * when no such attribute is found.
 */
using Microsoft.UI.Xaml.Data;
using System;
using System.ComponentModel;
using System.Reflection;

namespace SelraTix.WinUI.Commons.Converters
{
    public partial class EnumDescriptionConverter : IValueConverter
    {
        public static string GetEnumDescription(Enum enumObj)
        {
            if (enumObj is null)
                return null;

            // A value that matches no single named member, such as combined flags, has no field
            // and returns its ToString text.
            FieldInfo? fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
            if (fieldInfo is null)
                return enumObj.ToString();
            object[] attribArray = fieldInfo.GetCustomAttributes(false);
            if (attribArray.Length == 0)
                return enumObj.ToString();
            // Only the first custom attribute is checked; if it is some other attribute type, the
            // member name is used.
            DescriptionAttribute? attrib = attribArray[0] as DescriptionAttribute;
            return attrib?.Description ?? enumObj.ToString();
        }

        public object? Convert(object value, Type targetType, object parameter, string culture)
        {
            return GetEnumDescription((Enum)value);
        }

        public object? ConvertBack(object value, Type targetType, object parameter, string culture)
        {
            throw new NotImplementedException();
        }
    }
}
