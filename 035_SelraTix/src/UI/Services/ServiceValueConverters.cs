using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using SelraTix.Commons;
using SelraTix.Database;

// The service and service control views name these in the XAML namespace SelraTix.Converter.
namespace SelraTix.Converter
{
    /// <summary>
    /// Shows a cell (or any value) of the service tables as the names of its value or flags; an
    /// empty or unknown value shows as it is.
    /// </summary>
    public abstract class MsiValueNameConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value is MsiDataObject cell ? cell.Value : value).SafeToString();
            return int.TryParse(text, out var number) ? GetName(number) ?? text : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Only allows one way conversion");
        }

        protected abstract string GetName(int value);

        /// <summary>
        /// The names of the flags set in the value, joined by ", ".
        /// </summary>
        protected static string FlagNames<TEnum>(int value, IEnumerable<TEnum> flags)
            where TEnum : Enum
        {
            var names = flags.Where(flag => (value & System.Convert.ToInt32(flag)) == System.Convert.ToInt32(flag)).Select(flag => flag.ToString()).ToList();
            return names.Count == 0 ? null : string.Join(", ", names);
        }
    }

    public class ServiceStartTypeItemValueConverter : MsiValueNameConverter
    {
        protected override string GetName(int value)
        {
            return Enum.IsDefined(typeof(MsiDatabaseConstants.ServiceStartType), value) ? ((MsiDatabaseConstants.ServiceStartType)value).ToString() : null;
        }
    }

    public class ErrorControlItemValueConverter : MsiValueNameConverter
    {
        protected override string GetName(int value)
        {
            // Bit 0x8000 (vital) may be added to the error control value.
            var errorControl = value & 0x7FFF;
            return Enum.IsDefined(typeof(MsiDatabaseConstants.ServiceErrorControl), errorControl) ? ((MsiDatabaseConstants.ServiceErrorControl)errorControl).ToString() : null;
        }
    }

    public class ServiceTypesItemValueConverter : MsiValueNameConverter
    {
        protected override string GetName(int value)
        {
            return FlagNames(value, new[]
            {
                MsiDatabaseConstants.ServiceTypes.OwnProcess,
                MsiDatabaseConstants.ServiceTypes.ShareProcess,
                MsiDatabaseConstants.ServiceTypes.Interactive
            });
        }
    }

    public class ServiceControlEventFlagValueConverter : MsiValueNameConverter
    {
        protected override string GetName(int value)
        {
            return FlagNames(value, new[]
            {
                MsiDatabaseConstants.ServiceControlEventTypes.StartOnInstall,
                MsiDatabaseConstants.ServiceControlEventTypes.StopOnInstall,
                MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnInstall,
                MsiDatabaseConstants.ServiceControlEventTypes.StartOnUninstall,
                MsiDatabaseConstants.ServiceControlEventTypes.StopOnUninstall,
                MsiDatabaseConstants.ServiceControlEventTypes.DeleteOnUninstall
            });
        }
    }
}
