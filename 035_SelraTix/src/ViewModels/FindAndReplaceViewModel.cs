using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services.Search;
using SelraTix.Views;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Find and replace over every table of the open database. Find lists the matching cells in the
    /// search results panel; Replace asks in which tables to replace (system tables are left out)
    /// and writes the new values through the cascade update, so references follow.
    /// </summary>
    public class FindAndReplaceViewModel : WindowViewModel
    {
        private string _findText;
        private string _replaceText;
        private bool _matchCase;
        private bool _matchWholeWord;
        private bool _useRegex;

        public FindAndReplaceViewModel()
        {
            WindowTitle = "Find and Replace";
            FindCommand = new CommandDelegate(Find, () => _findText.IsNotEmpty() && MsiDatabaseManager.IsDatabaseOpened());
            ReplaceCommand = new AsyncCommandDelegate(Replace, () => _findText.IsNotEmpty() && MsiDatabaseManager.IsDatabaseOpened());
        }

        public string FindText
        {
            get => _findText;
            set => SetProperty(ref _findText, value);
        }

        public string ReplaceText
        {
            get => _replaceText;
            set => SetProperty(ref _replaceText, value);
        }

        public bool MatchCase
        {
            get => _matchCase;
            set => SetProperty(ref _matchCase, value);
        }

        public bool MatchWholeWord
        {
            get => _matchWholeWord;
            set => SetProperty(ref _matchWholeWord, value);
        }

        public bool UseRegex
        {
            get => _useRegex;
            set => SetProperty(ref _useRegex, value);
        }

        public ICommand FindCommand { get; }

        public ICommand ReplaceCommand { get; }

        public SearchOptions SearchOptions =>
            (_matchCase ? SearchOptions.MatchCase : SearchOptions.Default) |
            (_matchWholeWord ? SearchOptions.ExactWords : SearchOptions.Default) |
            (_useRegex ? SearchOptions.Regex : SearchOptions.Default);

        /// <summary>
        /// Opens the window (or brings it to the front) with the text to find.
        /// </summary>
        public void ShowFind(string textToFind)
        {
            if (textToFind.IsNotEmpty())
            {
                FindText = textToFind;
            }

            if (WindowManager.GetWindow<FindAndReplaceWindow>() is { } window)
            {
                window.Activate();
                return;
            }

            WindowManager.CreateWindow<FindAndReplaceWindow>(this, false, true);
            ShowWindow();
        }

        /// <summary>
        /// The search for the chosen options: a regular expression, the whole cell text or a part
        /// of it, each with or without case.
        /// </summary>
        public static ITextSearchService CreateSearchService(SearchOptions options)
        {
            var matchCase = options.HasFlag(SearchOptions.MatchCase);
            if (options.HasFlag(SearchOptions.Regex))
            {
                return matchCase ? new RegexMatchCaseTextSearchService() : new RegexIgnoreCaseTextSearchService();
            }

            if (options.HasFlag(SearchOptions.ExactWords))
            {
                return matchCase ? new WholeWordMatchCaseTextSearchService() : new WholeWordIgnoreCaseTextSearchService();
            }

            return matchCase ? new MatchCaseTextSearchService() : new IgnoreCaseTextSearchService();
        }

        /// <summary>
        /// Every text cell of every table that matches; binary columns are not searched.
        /// </summary>
        public TableSearchResult Search(MsiDatabase database, string textToFind, SearchOptions options)
        {
            var searchService = CreateSearchService(options);
            var matches = new List<TableSearchMatch>();

            foreach (var table in database.Tables)
            {
                var columns = table.Columns.Where(x => x.DataType != typeof(Stream)).ToList();
                foreach (var row in table.Rows)
                {
                    foreach (var column in columns)
                    {
                        var text = row[column.ColumnName].ValueAsString();
                        if (text.IsEmpty())
                        {
                            continue;
                        }

                        var found = searchService.Search(text, textToFind);
                        if (found.IsNotEmpty())
                        {
                            matches.Add(new TableSearchMatch(table.TableName, row.PrimaryKey, column.ColumnName, text, found));
                        }
                    }
                }
            }

            return new TableSearchResult(matches);
        }

        /// <summary>
        /// The cell text with each match replaced (for a regular expression, the replacement may
        /// use its groups).
        /// </summary>
        public static string ReplaceMatches(TableSearchMatch match, string textToFind, string replaceText, SearchOptions options)
        {
            replaceText ??= string.Empty;
            if (options.HasFlag(SearchOptions.Regex))
            {
                var regexOptions = options.HasFlag(SearchOptions.MatchCase) ? RegexOptions.None : RegexOptions.IgnoreCase;
                return Regex.Replace(match.TextContainigMatch, textToFind, replaceText, regexOptions);
            }

            var result = new StringBuilder();
            var currentIndex = 0;
            foreach (var found in match.Matches.OrderBy(x => x.Index))
            {
                result.Append(match.TextContainigMatch, currentIndex, found.Index - currentIndex);
                result.Append(replaceText);
                currentIndex = found.Index + found.Value.Length;
            }

            result.Append(match.TextContainigMatch, currentIndex, match.TextContainigMatch.Length - currentIndex);
            return result.ToString();
        }

        private void Find()
        {
            var result = Search(MsiDatabaseManager.GetDatabase(), _findText, SearchOptions);
            DependencyManager.Find<SearchResultViewModel>().SetSearchResult(result, _findText);
            DependencyManager.Find<EditorViewModel>().ShowSearchResultsCommand.Execute(null);
        }

        private async Task Replace()
        {
            var options = SearchOptions;
            var result = Search(MsiDatabaseManager.GetDatabase(), _findText, options);
            var tables = result.WritableTableSearchMatches.Select(x => x.TableName).Distinct().ToList();
            if (tables.IsEmpty())
            {
                await WindowManager.ShowMessageAsync("Find and Replace", "No cell to replace in.");
                return;
            }

            var items = tables.Select(x => new MultiSelectionWindowItem(x) { Selected = true }).ToList();
            var selection = new MultiSelectionViewModel("Replace in tables", "Table", items, DataGridSelectionMode.Extended)
            {
                ReplaceText = _replaceText
            };
            WindowManager.CreateWindow<MultiSelectionWindow>(selection, true);
            selection.ShowModalWindow();
            if (!selection.IsConfirmed)
            {
                return;
            }

            var selectedTables = selection.Items.Where(x => x.Selected).Select(x => x.Title).ToList();
            var database = MsiDatabaseManager.GetDatabase();
            var cascade = DependencyManager.Find<CascadeActionViewModel>();

            foreach (var match in result.WritableTableSearchMatches.Where(x => selectedTables.Contains(x.TableName)))
            {
                var row = database.FindTable(match.TableName)?.FindRows().Where(match.PrimaryKey).GetSingleResult();
                if (row == null)
                {
                    // The row's key was changed by an earlier replacement.
                    continue;
                }

                var newValue = ReplaceMatches(match, _findText, selection.ReplaceText, options);
                await cascade.UpdateAsync(row[match.ColumnName], newValue, interactiveMode: false);
            }

            Find();
        }
    }
}
