// Stand-in for MahApps.Metro.IconPacks' PackIconMaterial and PackIconEntypo (the package is not
// served here): Controls that carry the icon Kind the XAML sets. The icons' path data is not part of
// the stand-in, so nothing is drawn. The Kind enums hold only the icons the suite names.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.IconPacks
{
    public enum PackIconMaterialKind
    {
        None,
        Magnify
    }

    public enum PackIconEntypoKind
    {
        None,
        Folder
    }

    public abstract class PackIconControlBase<TKind> : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(TKind), typeof(PackIconControlBase<TKind>), new PropertyMetadata(default(TKind)));

        public TKind Kind
        {
            get => (TKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    public class PackIconMaterial : PackIconControlBase<PackIconMaterialKind>
    {
    }

    public class PackIconEntypo : PackIconControlBase<PackIconEntypoKind>
    {
    }
}
