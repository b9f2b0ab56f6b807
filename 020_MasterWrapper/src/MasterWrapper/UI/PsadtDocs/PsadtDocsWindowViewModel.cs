using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Threading.Tasks;
using SelraTix.AppDeployToolkit;
using SelraTix.Logging;
using MasterWrapper.UI.Navigation.ProjectActionProcessors;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MasterWrapper.UI.Navigation;

namespace MasterWrapper.UI.PsadtDocs;

/// <summary>
/// Implements logic to display PSADT function documentation in a window.
/// </summary>
internal partial class PsadtDocsWindowViewModel : ObservableRecipient, IProjectActionProcessor
{
    /// <summary>
    /// Separators used to split the search text during incremental search.
    /// </summary>
    private static readonly char[] SearchTermSeparators = [' ', '\t', '\r', '\n'];

    /// <summary>
    /// Message shown in the window when no project is open.
    /// </summary>
    private const string NoProjectMessage = "Open or create a project to see the documentation of its PSAppDeployToolkit functions.";

    /// <summary>
    /// Message shown in the window when the project's module doesn't export any functions.
    /// </summary>
    private const string NoFunctionsMessage = "No public functions were found in PSAppDeployToolkit.psm1.";

    /// <summary>
    /// Message shown in the window when no functions match the search terms.
    /// </summary>
    private const string NoSearchResultsMessage = "No functions match your search.";

    /// <summary>
    /// Message prefix shown in the window when the module file couldn't be read.
    /// </summary>
    private const string ReadErrorMessagePrefix = "Could not read PSAppDeployToolkit.psm1: ";

    /// <summary>
    /// Message shown in the window while the functions are being read.
    /// </summary>
    private const string ReadingSummary = "Reading the functions from the current project's PSAppDeployToolkit.psm1...";

    /// <summary>
    /// Backs <see cref="SearchText"/>.
    /// </summary>
    private string _searchText;

    /// <summary>
    /// Gets the navigation service.
    /// </summary>
    private readonly MasterWrapper.UI.Navigation.INavigationService _navigationService;

    /// <summary>
    /// Counts the Open and Close actions, so a load started for an earlier project can tell that it is stale.
    /// </summary>
    private int _loadVersion;

    /// <summary>
    /// Initializes a new instance of the <see cref="PsadtDocsWindowViewModel"/> class.
    /// </summary>
    /// <param name="navigationService">The navigation service.</param>
    public PsadtDocsWindowViewModel([FromKeyedServices("PsadtDocsNavigationService")] MasterWrapper.UI.Navigation.INavigationService navigationService)
    {
        // The collections start empty rather than null because ApplySearch enumerates AllFunctions
        // without a null check, and XAML bindings may read FunctionsView before any project is
        // processed.
        this._navigationService = navigationService;
        this._allFunctions = [];
        this._functionsView = [];
    }

    /// <summary>
    /// Gets or sets the terms used to incrementally filter the functions.
    /// </summary>
    public string SearchText { get => this._searchText; set { if (this.SetProperty(ref this._searchText, value)) { this.ApplySearch(); } } }

    /// <summary>
    /// Gets or sets the complete list of functions parsed from the project's PSAppDeployToolkit.psm1.
    /// </summary>
    [ObservableProperty]
    private List<PsadtFunctionItem> _allFunctions;

    /// <summary>
    /// Gets or sets the list of functions currently shown, i.e. <see cref="AllFunctions"/> filtered by <see cref="SearchText"/>.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PsadtFunctionItem> _functionsView;

    /// <summary>
    /// Gets or sets a value indicating whether the functions are currently being read.
    /// </summary>
    [ObservableProperty]
    private bool _isLoading;

    /// <summary>
    /// Gets or sets the message shown in place of the function documentation, if any.
    /// </summary>
    [ObservableProperty]
    private string _statusMessage;

    /// <summary>
    /// Gets or sets a short summary of the currently displayed functions.
    /// </summary>
    [ObservableProperty]
    private string _summary;

    /// <inheritdoc/>
    public void Process(ProjectActionProcessorArgs args)
    {
        // Only Open and Close reset the window; other project actions leave the current list and
        // search untouched.
        if (args.Action is ProjectAction.Open or ProjectAction.Close)
        {
            // Clearing the list first runs ApplySearch through OnAllFunctionsChanged, so stale
            // results disappear before the new project is read. A load still running for the
            // previous project shows nothing once it ends.
            this._loadVersion++;
            this.AllFunctions = [];
            this.Summary = null;
            // This is cleared after AllFunctions is reset because ApplySearch only touches
            // StatusMessage while functions exist, so an old message would otherwise survive.
            this.StatusMessage = null;

            // Returns to the list page, so a function page of the previous project isn't left
            // open.
            this._navigationService.Navigate(this);

            if (args.Project is null)
            {
                this.StatusMessage = NoProjectMessage;
            }
            else if (args.Project.MajorVersion is AdtVersion.V3)
            {
                // Any major version other than V3 falls through to loading, so unknown versions
                // are treated like v4.
                this.StatusMessage = $"PSADT docs are available for PSAppDeployToolkit v4 projects. This project uses PSAppDeployToolkit {args.Project.Version}.";
            }
            else if (args.Project is not null)
            {
                // The task is discarded on purpose; LoadAsync catches its own exceptions and
                // reports them through StatusMessage. A second project action while loading can
                // start another load, and only the latest one shows its result.
                _ = this.LoadAsync(args.Project);
            }
        }
    }

    /// <summary>
    /// Creates the summary shown above the list of functions.
    /// </summary>
    /// <param name="version">The PSADT version, if known.</param>
    /// <param name="functionCount">The number of functions found.</param>
    /// <param name="isUpgrade">True if the project is being upgraded to another PSADT version.</param>
    private static string CreateSummary(Version version, int functionCount, bool isUpgrade)
    {
        // A version of 0.0 counts as unknown, so the summary shows no version rather than
        // "PSAppDeployToolkit 0.0".
        var toolkit = version is not null && (version.Major > 0 || version.Minor > 0) ? $"PSAppDeployToolkit {version}" : "PSAppDeployToolkit";
        var functions = functionCount is 1 ? "1 function" : $"{functionCount} functions";
        var source = isUpgrade ? "from the PSAppDeployToolkit.psm1 this project is being upgraded to" : "from the current project's PSAppDeployToolkit.psm1";

        // For example, version 4.0.5, 12 functions and no upgrade give "PSAppDeployToolkit 4.0.5 ·
        // 12 functions from the current project's PSAppDeployToolkit.psm1".
        return $"{toolkit} · {functions} {source}";
    }

    /// <summary>
    /// Reads the functions of a project's PSAppDeployToolkit.psm1 into the view model.
    /// </summary>
    /// <param name="project">The project.</param>
    private async Task LoadAsync(AppDeployToolkitProject project)
    {
        var version = this._loadVersion;
        this.Summary = ReadingSummary;
        this.IsLoading = true;

        try
        {
            // Parsing the module runs on the thread pool so the UI stays responsive; the await
            // resumes on the UI thread, where the observable properties are set.
            var functions = await Task.Run(() => ReadFunctions(project));
            if (version != this._loadVersion)
            {
                return;
            }

            // Convert the results of ReadFunctions() to the items which are to be shown.
            this.AllFunctions = [.. functions.Select(function => new PsadtFunctionItem(function.Function, function.Help))];

            // Finish loading
            this.Summary = CreateSummary(project.Version, this.AllFunctions.Count, project.IsUpgrade);
            // An empty module keeps its own message, because ApplySearch only sets StatusMessage
            // when there is at least one function.
            if (this.AllFunctions.Count is 0)
            {
                this.StatusMessage = NoFunctionsMessage;
            }
        }
        catch (Exception e)
        {
            // Any parse or I/O failure ends here, so the window shows the error text instead of
            // crashing the app.
            Logger.Error($"Could not read the PSAppDeployToolkit help of the project \"{project.Path}\".", e);
            if (version != this._loadVersion)
            {
                return;
            }

            this.Summary = null;
            this.StatusMessage = ReadErrorMessagePrefix + e.Message;
        }
        finally
        {
            // Runs on success and on failure, so the loading indicator never stays on.
            this.IsLoading = false;
        }
    }

    /// <summary>
    /// Reapplies the search terms whenever <see cref="AllFunctions"/> changes.
    /// </summary>
    /// <param name="value">The new list of functions.</param>
    partial void OnAllFunctionsChanged(List<PsadtFunctionItem> value) => this.ApplySearch();

    /// <summary>
    /// Applies the search terms to <see cref="AllFunctions"/>.
    /// </summary>
    /// <remarks>
    /// Invokes <see cref="PsadtFunctionItem.Matches(IReadOnlyList{string})"/>
    /// </remarks>
    private void ApplySearch()
    {
        // A null or whitespace-only search yields no terms, and with no terms every function
        // matches.
        var searchTerms = this.SearchText?.Split(SearchTermSeparators, StringSplitOptions.RemoveEmptyEntries) ?? [];

        // A new collection is built and assigned in one step instead of editing the bound one, so
        // the view is notified once and not once per item.
        var functions = new ObservableCollection<PsadtFunctionItem>();
        foreach (var function in AllFunctions.Where(function => function.Matches(searchTerms)))
        {
            functions.Add(function);
        }

        this.FunctionsView = functions;
        // With no functions at all, the message from Process or LoadAsync is kept instead of being
        // replaced by the no-results text.
        if (this.AllFunctions.Count > 0)
        {
            this.StatusMessage = this.FunctionsView.Count > 0 ? null : NoSearchResultsMessage;
        }
    }

    /// <summary>
    /// Opens the documentation of a function.
    /// </summary>
    /// <param name="function">The function, or null.</param>
    [RelayCommand]
    private void OpenFunction(PsadtFunctionItem function) => this._navigationService.Navigate(function);

    /// <summary>
    /// Shows the list of functions again.
    /// </summary>
    [RelayCommand]
    private void Back() => this._navigationService.Navigate(this);
}
