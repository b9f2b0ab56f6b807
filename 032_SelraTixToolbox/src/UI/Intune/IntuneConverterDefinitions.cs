/*
 * Two WinUI value converters turn Intune app property values into display text for bindings. Both
 * work one way only: converting back throws, so bindings using them must not write back.
 */
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.Toolbox.UI.Intune;

public partial class IntuneInstallationBehaviorConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, string culture)
  {
    // System and User map to fixed labels and other enum members fall back to their name. A value
    // that is not a RunAsAccountType uses its own ToString, and null stays null.
    return value is RunAsAccountType type
        ? type == RunAsAccountType.System ? "System" : type == RunAsAccountType.User ? "User" : type.ToString()
        : value?.ToString();
  }

  public object ConvertBack(object value, Type targetType, object parameter, string culture)
  {
    throw new NotSupportedException();
  }
}

internal partial class IntuneMinOSVersionConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, string culture)
  {
    // Known version codes map to labels, so "1909" becomes "Windows 10 1909". An unmatched string
    // comes back unchanged, and a non-string value uses ToString.
    return value is not string osVersion
        ? value?.ToString()
        : osVersion is "1607" ? "Windows 10 1607" : osVersion is "1703" ? "Windows 10 1703" : osVersion is "1709" ? "Windows 10 1709" : osVersion is "1803" ? "Windows 10 1803" : osVersion is "1809" ? "Windows 10 1809"
        : osVersion is "1903" ? "Windows 10 1903" : osVersion is "1909" ? "Windows 10 1909" : osVersion is "2004" ? "Windows 10 2004" : osVersion is "2H20" ? "Windows 10 20H2" : osVersion is "21H1" ? "Windows 10 21H1"
        : osVersion is "Windows10_21H2" ? "Windows 10 21H2" : osVersion is "Windows10_22H2" ? "Windows 10 22H2" : osVersion is "Windows11_21H2" ? "Windows 11 21H2" : osVersion is "Windows11_22H2" ? "Windows 11 22H2"
        : osVersion is "Windows11_23H2" ? "Windows 11 23H2" : value?.ToString();
  }

  public object ConvertBack(object value, Type targetType, object parameter, string culture)
  {
    throw new NotSupportedException();
  }
}
