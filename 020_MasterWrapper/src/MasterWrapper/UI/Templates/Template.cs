/*
 * Holds a template's path, name and logo path as observable properties, and builds its logo image
 * on demand from the file at LogoPath.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System.IO;
using Windows.Storage.Streams;

namespace MasterWrapper.UI.Templates
{
    internal partial class Template : ObservableObject
    {
        [ObservableProperty]
        private string _path;
        [ObservableProperty]
        private string _name;
        /// <summary>
        /// Changing LogoPath also raises a change notice for LogoSource, so bindings reload the
        /// image.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(LogoSource))]
        private string _logoPath;
        public ImageSource LogoSource
        {
            get
            {
                // A null or missing path yields no image.
                if (LogoPath != null && File.Exists(LogoPath))
                {
                    using var stream = File.OpenRead(LogoPath);
                    using var ras = stream.AsRandomAccessStream();

                    BitmapImage image = new();
                    image.SetSource(ras);
                    return image;
                }
                else return null;
            }
        }
    }
}
