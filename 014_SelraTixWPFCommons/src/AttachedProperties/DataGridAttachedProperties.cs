/*
 * Two attached properties filter the default collection view of a DataGrid's ItemsSource. Filter
 * holds a predicate that takes the filter text and an item; FilterText holds the text. Setting
 * Filter installs a view filter that reads FilterText each time it is evaluated, or removes the
 * filter when the value is not such a predicate. If the grid has no ItemsSource yet, installation
 * waits for ItemsSource to change. Changing FilterText only refreshes the view, so the installed
 * filter runs again with the new text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.WPF.Commons.AttachedProperties
{
    public class DataGridAttachedProperties
    {
        public static readonly DependencyProperty FilterTextProperty =
            DependencyProperty.RegisterAttached("FilterText", typeof(string), typeof(DataGridAttachedProperties), new PropertyMetadata(OnFilterTextPropertyChanged));

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached("Filter", typeof(Func<string, object, bool>), typeof(DataGridAttachedProperties), new PropertyMetadata(OnFilterPropertyChanged));

        public static string GetFilterText(DependencyObject dp)
        {
            return (string)dp.GetValue(FilterTextProperty);
        }

        public static void SetFilterText(DependencyObject dp, string value)
        {
            dp.SetValue(FilterTextProperty, value);
        }

        public static Func<string, object, bool>? GetFilter(DependencyObject dp)
        {
            return (Func<string, object, bool>)dp.GetValue(FilterProperty);
        }

        /// <summary>
        /// The callback installs the filter for a Func&lt;string, object, bool&gt;; null clears it.
        /// </summary>
        public static void SetFilter(DependencyObject dp, Func<string, object, bool>? value)
        {
            dp.SetValue(FilterProperty, value);
        }

        private static void OnFilterTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (DataGrid)d;
            // GetDefaultView returns the shared default view for the source, the one the grid
            // shows for a plain collection; a null ItemsSource yields no view.
            var collectionView = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            var filter = GetFilter(d);
            // Without a Filter predicate there is nothing to re-run, so no refresh is made.
            if (collectionView != null && filter != null)
            {
                collectionView.Refresh();
            }
        }

        private static void OnFilterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (DataGrid)d;
            var collectionView = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            if (collectionView != null)
            {
                var value = e.NewValue;

                if (value is Func<string, object, bool> filter)
                {
                    // The lambda reads FilterText at evaluation time rather than capturing it,
                    // which is why a text change only needs a Refresh.
                    collectionView.Filter = (o) => filter(GetFilterText(dataGrid)!, o);
                }
                else
                {
                    // Any value that is not the predicate type, null included, removes the view's
                    // filter.
                    collectionView.Filter = null;
                }
            }
            else
            {
                // No view exists yet, so a value-changed listener on ItemsSource defers installing
                // the filter until a source is assigned.
                var dpd = DependencyPropertyDescriptor.FromProperty(DataGrid.ItemsSourceProperty, typeof(DataGrid));
                dpd?.AddValueChanged(d, ScheduleFilterAttachOnItemSourceChanged);
            }
        }

        /// <summary>
        /// Runs on each later ItemsSource change and installs the filter on the new source's view,
        /// using whatever Filter is set at that moment; if Filter is null by then, nothing is
        /// installed.
        /// </summary>
        private static void ScheduleFilterAttachOnItemSourceChanged(object? sender, EventArgs e)
        {
            var dataGrid = (DataGrid)sender!;
            var datagridView = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            var filter = GetFilter(dataGrid);
            if (datagridView != null && filter != null)
            {
                datagridView.Filter = (o) => filter(GetFilterText(dataGrid)!, o);
            }
        }
    }
}
