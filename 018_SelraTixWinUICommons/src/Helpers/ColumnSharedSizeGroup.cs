/*
 * Keeps grid columns in one group at a shared width. Each item passed to Update registers its
 * column, which is read from the item's Grid parent and its Grid.Column value. The stored width
 * only ever grows to the widest item seen so far.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Collections.Generic;

namespace SelraTix.WinUI.Commons.Helpers;

public class ColumnSharedSizeGroup : DependencyObject
{
    private double colSize = 0;
    private readonly List<ColumnDefinition> columns = [];

    public void Update(FrameworkElement item)
    {
        var column = ((Grid)item.Parent).ColumnDefinitions[(int)item.GetValue(Grid.ColumnProperty)];
        if (!columns.Contains(column))
            columns.Add(column);

        var validColumns = new List<ColumnDefinition>();
        // A wider item resizes every registered column, while a narrower one only sets its own
        // column to the stored size; for example, widths 80 then 60 leave both columns at 80.
        if (item.ActualWidth > colSize)
        {
            colSize = item.ActualWidth;
            validColumns.AddRange(columns);
        }
        else
        {
            validColumns.Add(column);
        }

        foreach (var validColumn in validColumns)
        {
            validColumn.Width = new GridLength(colSize);
        }
    }
}
