/*
 * One-way XAML value converters that turn Intune app data into display values: they show or hide
 * an element by comparing an app state, render Windows architecture flags as readable text, and
 * summarise selected categories. ConvertBack is not supported by any of them, and an input of the
 * wrong type gets a fallback value instead of an exception.
 */
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static SelraTix.Toolbox.UI.Intune.IntuneApp;

namespace SelraTix.Toolbox.UI.Intune
{
    internal class IntuneAppStateVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// If State is left null, no IntuneAppState value equals it, so the element always stays
        /// collapsed.
        /// </summary>
        public IntuneAppState? State { get; set; }  // The value you're comparing against

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Cast the value to IntuneAppState
            if (value is not IntuneAppState state)
            {
                // A null value or one of another type hides the element instead of throwing.
                return Microsoft.UI.Xaml.Visibility.Collapsed;
            }

            // Compare the enum value with the state
            return state == State ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
    public class IntuneArchitectureConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, string culture)
        {
            if (value is not WindowsArchitecture architecture)
            {
                return null;
            }

            var architectures = new List<string>();

            // Each flag is checked on its own, so a combined value lists every match in a fixed
            // order; for example, X86 | Arm64 gives "x86, Arm64".
            if (architecture.HasFlag(WindowsArchitecture.X86))
            {
                architectures.Add("x86");
            }

            if (architecture.HasFlag(WindowsArchitecture.X64))
            {
                architectures.Add("x64");
            }

            if (architecture.HasFlag(WindowsArchitecture.Arm64))
            {
                architectures.Add("Arm64");
            }

            // If none of the three flags is set, the text reads "None" instead of being empty.
            if (architectures.Count == 0)
            {
                architectures.Add("None");
            }

            return string.Join(", ", architectures).TrimEnd();
        }
        public object ConvertBack(object value, Type targetType, object parameter, string culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class IntuneCategoriesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is not ObservableCollection<SelectableMobileAppCategory> selectableMobileAppCategories) 
            {
                return "0 selected";
            }

            var selectedCategories = selectableMobileAppCategories.Where(x => x.IsSelected).ToList();

            // Only exactly one selection shows a name; zero or several show a count, so three
            // selected categories give "3 selected".
            if (selectedCategories.Count == 1)
            {
                return selectedCategories.FirstOrDefault().Category.DisplayName;
            }

            return $"{selectedCategories.Count} selected";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
