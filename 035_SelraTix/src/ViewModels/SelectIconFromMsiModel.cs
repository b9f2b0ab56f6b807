/*
 * Pairs an Icon with an optional file name. The icon-only constructor leaves FileName null.
 */
#region

using System.Drawing;

#endregion

namespace SelraTix.ViewModels;

public class SelectIconFromMsiModel
{
    #region Constructors

    public SelectIconFromMsiModel(Icon icon)
    {
        this.Icon = icon;
    }

    public SelectIconFromMsiModel(string fileName, Icon icon)
    {
        this.FileName = fileName;

        this.Icon = icon;
    }

    #endregion

    #region Properties

    public string FileName { get; set; }

    public Icon Icon { get; set; }

    #endregion
}
