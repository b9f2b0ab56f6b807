/*
 * Picks the XAML data template for a list item from its InstalledApp Type, using the MSI, MSIX or
 * EXE template assigned from markup. Items that are not InstalledApp get a shared blank template.
 * A Type matching none of the three, including null, throws.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.InstalledApps;

internal class InstalledAppsKeyDataTemplateSelector : DataTemplateSelector
{
    #region Fields

    /// <summary>
    /// One blank template is shared by every selector instance and returned for items that are not
    /// InstalledApp.
    /// </summary>
    private static readonly DataTemplate Empty = new();
    #endregion

    #region Properties

    public DataTemplate? MsiTemplate { get; set; }
    public DataTemplate? MsixTemplate { get; set; }
    public DataTemplate? ExeTemplate { get; set; }
    #endregion

    #region Functions

    protected override DataTemplate SelectTemplateCore(object item) => DoSelectTemplate(item);

    /// <summary>
    /// Both overloads use the same logic, and the container is ignored.
    /// </summary>
    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container) => DoSelectTemplate(item);

    private DataTemplate DoSelectTemplate(object item)
    {
        if (item is not InstalledApp installedApp)
        {
            return Empty;
        }

        if (installedApp.Type == InstalledApp.InstalledAppType.Msi)
        {
            // The null-forgiving operator hides a missing assignment: if MsiTemplate was never set
            // in markup, this returns null.
            return MsiTemplate!;
        }

        if (installedApp.Type == InstalledApp.InstalledAppType.Msix)
        {
            return MsixTemplate!;
        }

        if (installedApp.Type == InstalledApp.InstalledAppType.Exe)
        {
            return ExeTemplate!;
        }

        // This is reached when Type is null. The message then shows empty quotes.
        throw new NotImplementedException($"Not implemented for '{installedApp.Type}' type.");
    }
    #endregion
}
