using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using CompressionLevel = SelraTix.Database.CompressionLevel;

namespace SelraTix.UI.Common;

/// <summary>
/// Asks how files being added are packed: into which cabinet (one of the Media table's or a new
/// one), with which compression and cabinet size, whether existing files are updated, and whether
/// the cabinets are built now or later; closing the window cancels the import.
/// </summary>
public class CabBuildOptionsViewModel : WindowViewModel
{
    private const string DefaultCabinet = "Data1.cab";

    private string _selectedCabinet;
    private CompressionLevel _selectedCompressionLevel = CompressionLevel.Normal;
    private long _selectedArchiveSizeInMegabytes;
    private bool _updateExistingFiles;

    public CabBuildOptionsViewModel()
    {
        Cabinets = MsiDatabaseManager.GetDatabase()?.FindTable("Media")?.Rows
                       .Select(row => row["Cabinet"].ValueAsString())
                       .Where(cabinet => cabinet.IsNotEmpty())
                       .Distinct()
                       .ToList()
                   ?? new List<string>();
        _selectedCabinet = Cabinets.FirstOrDefault() ?? DefaultCabinet;
        _updateExistingFiles = DependencyManager.Find<MpAppSettingsConfig>()?.UpdateFilesOnAddDefault ?? false;

        BuildNowCommand = new CommandDelegate(() => Close(CabBuildOptionsWindowAction.BuildNow), CanConfirm);
        BuildLaterCommand = new CommandDelegate(() => Close(CabBuildOptionsWindowAction.BuildLater), CanConfirm);
        CancelCommand = new CommandDelegate(() => Close(CabBuildOptionsWindowAction.Cancel));
    }

    public ICommand BuildNowCommand { get; }

    public ICommand BuildLaterCommand { get; }

    public ICommand CancelCommand { get; }

    /// <summary>
    /// The cabinets of the Media table ("#name" for embedded ones).
    /// </summary>
    public IReadOnlyList<string> Cabinets { get; }

    public IEnumerable<CompressionLevel> CompressionLevels => Enum.GetValues(typeof(CompressionLevel)).Cast<CompressionLevel>();

    public string SelectedCabinet
    {
        get => _selectedCabinet;
        set => SetProperty(ref _selectedCabinet, value);
    }

    public CompressionLevel SelectedCompressionLevel
    {
        get => _selectedCompressionLevel;
        set => SetProperty(ref _selectedCompressionLevel, value);
    }

    /// <summary>
    /// The largest cabinet in megabytes; 0 for no limit.
    /// </summary>
    public long SelectedArchiveSizeInMegabytes
    {
        get => _selectedArchiveSizeInMegabytes;
        set => SetProperty(ref _selectedArchiveSizeInMegabytes, value);
    }

    public long SelectedArchiveSizeInBytes => SelectedArchiveSizeInMegabytes * 1024 * 1024;

    public bool UpdateExistingFiles
    {
        get => _updateExistingFiles;
        set => SetProperty(ref _updateExistingFiles, value);
    }

    /// <summary>
    /// Cancel until the window is confirmed, so closing it cancels.
    /// </summary>
    public CabBuildOptionsWindowAction SelectedAction { get; private set; } = CabBuildOptionsWindowAction.Cancel;

    private bool CanConfirm()
    {
        return SelectedCabinet.IsNotEmpty();
    }

    private void Close(CabBuildOptionsWindowAction action)
    {
        SelectedAction = action;
        CloseWindow();
    }
}
