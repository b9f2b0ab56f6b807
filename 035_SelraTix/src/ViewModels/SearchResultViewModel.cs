using System.Collections.Generic;

using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The search results panel: the cells the last find matched; a double click opens the cell in
    /// the table editor.
    /// </summary>
    public class SearchResultViewModel : NotifyPropertyChangedSupport
    {
        private TableSearchResult _searchResult;
        private TableSearchMatch _selectedMatch;
        private string _summary;

        public TableSearchResult SearchResult => _searchResult;

        public IReadOnlyList<TableSearchMatch> Matches => _searchResult?.TableSearchMatches;

        public TableSearchMatch SelectedMatch
        {
            get => _selectedMatch;
            set => SetProperty(ref _selectedMatch, value);
        }

        public string Summary
        {
            get => _summary;
            private set => SetProperty(ref _summary, value);
        }

        public void SetSearchResult(TableSearchResult searchResult, string textToFind)
        {
            _searchResult = searchResult;
            SelectedMatch = null;
            Summary = $"{searchResult.TableSearchMatches.Count} cell(s) found for \"{textToFind}\"";
            OnPropertyChanged(nameof(SearchResult));
            OnPropertyChanged(nameof(Matches));
        }

        public void NavigateOnDoubleClick()
        {
            if (_selectedMatch == null)
            {
                return;
            }

            var tableEditor = DependencyManager.Find<TableEditorViewModel>();
            tableEditor.SetSelectedTable(_selectedMatch.TableName);
            tableEditor.SetSelectedRow(_selectedMatch.PrimaryKey);
            tableEditor.FocusSelectedCell?.Invoke(_selectedMatch.ColumnName);
        }

        [EventListener(Event = typeof(DatabaseClosedEvent))]
        public void ClearView()
        {
            _searchResult = null;
            SelectedMatch = null;
            Summary = null;
            OnPropertyChanged(nameof(SearchResult));
            OnPropertyChanged(nameof(Matches));
        }
    }
}
