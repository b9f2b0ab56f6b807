/*
 * Whenever the attached DataGrid's ItemsSource changes to a non-null value, every column's width
 * is reset to Auto. A single static descriptor is shared by all instances, and each grid registers
 * its own value-changed callback on it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BriroVex.Behaviors
{
    public class DataGridColumnAutoResizeOnSelectionChangedBehavior : Behavior<DataGrid>
    {
        private static readonly DependencyPropertyDescriptor Dpd
            = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));

        protected override void OnAttached()
        {
            Dpd.AddValueChanged(AssociatedObject, OnItemSourceChanged);
        }

        protected override void OnDetaching()
        {
            Dpd.RemoveValueChanged(AssociatedObject, OnItemSourceChanged);
        }

        private void OnItemSourceChanged(object sender, EventArgs e)
        {
            if (AssociatedObject.ItemsSource != null)
            {
                foreach (var column in AssociatedObject.Columns)
                {
                    column.Width = DataGridLength.SizeToCells;
                    // Setting a different width first makes the Auto assignment an actual property
                    // change, so the columns are measured again for the new rows.
                    column.Width = DataGridLength.Auto;
                }
            }
        }
    }
}
