// Stands in for the WinUI.TableView package, which NuGet does not serve here: a ListView with template columns
// and row filters. Without the package's templates the columns are not drawn (WinUI cannot run here); filtering works.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WinUI.TableView;

/// <summary>A row filter: an item shows only when the predicate accepts it.</summary>
public class FilterDescription
{
    public FilterDescription(string? propertyName, Predicate<object?> predicate)
    {
        PropertyName = propertyName;
        Predicate = predicate;
    }

    public string? PropertyName { get; }

    public Predicate<object?> Predicate { get; }
}

public abstract class TableViewColumn : DependencyObject
{
    public object? Header { get; set; }

    public string? SortMemberPath { get; set; }

    public IComparer? SortComparer { get; set; }
}

public class TableViewTemplateColumn : TableViewColumn
{
    public DataTemplate? CellTemplate { get; set; }
}

public partial class TableView : ListView
{
    public static readonly DependencyProperty AutoGenerateColumnsProperty =
        DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(bool), typeof(TableView), new PropertyMetadata(true));

    private IEnumerable? _source;
    private bool _filtering;

    public TableView()
    {
        // The unfiltered items are kept so that a later RefreshFilter can widen the filter again.
        RegisterPropertyChangedCallback(ItemsSourceProperty, (_, _) =>
        {
            if (!_filtering) _source = ItemsSource as IEnumerable;
        });
    }

    public bool AutoGenerateColumns
    {
        get => (bool)GetValue(AutoGenerateColumnsProperty);
        set => SetValue(AutoGenerateColumnsProperty, value);
    }

    public IList<TableViewColumn> Columns { get; } = new List<TableViewColumn>();

    public IList<FilterDescription> FilterDescriptions { get; } = new List<FilterDescription>();

    /// <summary>Shows the source items that every filter accepts.</summary>
    public void RefreshFilter()
    {
        if (_source == null) return;

        _filtering = true;
        try
        {
            ItemsSource = FilterDescriptions.Count == 0
                ? _source
                : _source.Cast<object?>().Where(item => FilterDescriptions.All(f => f.Predicate(item))).ToList();
        }
        finally
        {
            _filtering = false;
        }
    }
}
