/*
 * Backs a dialog for choosing an icon. The constructor fills the list with the first icon from
 * each row of the open database's Icon table. BrowseIcons adds every icon found in a file the user
 * picks. Confirm and Cancel both close the window, but only Confirm sets Confirmed. After closing,
 * the caller checks Confirmed before reading SelectedModel.
 */
using System.IO;
using SelraTix.Database;
using SelraTix.Commons;
using System.Windows.Input;
using System.Linq;
using System;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class SelectIconFromMsiViewModel : WindowViewModel
    {
        public SelectIconFromMsiViewModel()
        {
            BrowseIconsCommand = new CommandDelegate(BrowseIcons);

            // Confirmed is set before closing, so it is already true when the window's caller
            // resumes; Cancel leaves it false.
            ConfirmCommand = new CommandDelegate(() => {
                Confirmed = true;
                CloseWindow();
            });

            CancelCommand = new CommandDelegate(() => {
                CloseWindow();
            });

            AvailableIcons = new ObservableList<SelectIconFromMsiModel>();

            // With no Icon table the list starts empty and icons can only come from browsing.
            MsiDataTable iconTable = MsiDatabaseManager.GetDatabase().FindTable("Icon");
            if (iconTable != null)
            {
                foreach (MsiDataRow row in iconTable.Rows)
                {

                    // The Data stream is handed to the extractor and then closed. Only the first
                    // icon of each row is kept, paired with the row's Name.
                    Stream stream = row["Data"].Value as Stream;

                    var icons = IconExtractor.ExtractIcons(stream);
                    stream.Close();
                    if (icons.Count > 0)
                    {
                        AvailableIcons.Add(new SelectIconFromMsiModel(row["Name"].ValueAsString(), icons.First()));
                    }
                }
            }
        }

        public ObservableList<SelectIconFromMsiModel> AvailableIcons { get; private set; }
        public SelectIconFromMsiModel SelectedModel { get; set; }

        public bool Confirmed { get;private set; }
        public ICommand BrowseIconsCommand { get; private set; }

        public ICommand ConfirmCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        private void BrowseIcons()
        {
            // The filter accepts icon, image, executable, library and .mun files; cancelling the
            // dialog leaves the path empty, and then nothing happens.
            string file = Services.OpenFileServiceHelpers.SelectFileWithDialog(".ico", "(.ico,.png,.exe,.dll,.mun)|*.ico;*.png;*.exe;*.dll;*.mun");
            // An IOException or UnauthorizedAccessException from any step below is swallowed by
            // the filter, so icons added before the failure stay in the list. Other exceptions
            // propagate.
            try
            {
                if (!string.IsNullOrEmpty(file))
                {
                    // From here on, the path returned by GetMunIcons is the one copied and the one
                    // named in the error message.
                    file = IconExtractor.GetMunIcons(file);
                    // Icons are read from a temporary copy, not from the chosen file itself; the
                    // copy is deleted after all icons are added.
                    var tempFile = AppTempDirManager.GetTempFilePath();
                    File.Copy(file, tempFile);


                    var icons = IconExtractor.ExtractIcons(tempFile);
                    if (icons.IsEmpty())
                    {
                        // AppRuntimeException is not one of the filtered types, so this error
                        // reaches the caller.
                        throw new AppRuntimeException("Unable to load icons from the source file - \"" + file + "\".");
                    }
                    foreach (var icon in icons)
                    {
                        SelectIconFromMsiModel model = new SelectIconFromMsiModel(icon);
                        AvailableIcons.Add(model);
                        // The first icon added becomes the selection only if nothing is selected
                        // yet. The notice is raised by hand because SelectedModel is an
                        // auto-property.
                        if (SelectedModel == null)
                        {
                            SelectedModel = model;
                            OnPropertyChanged(nameof(SelectedModel));
                        }
                    }

                    File.Delete(tempFile);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {

            }

        }

        /// <summary>
        /// One entry in the icon list. Icons from the Icon table carry that row's Name in FileName,
        /// while browsed icons leave FileName null.
        /// </summary>
        public class SelectIconFromMsiModel
        {
            public SelectIconFromMsiModel(System.Drawing.Icon icon)
            {
                Icon = icon;
            }

            public SelectIconFromMsiModel(string fileName, System.Drawing.Icon icon)
            {
                FileName = fileName;
                Icon = icon;
            }

            public string FileName { get; set; }
            public System.Drawing.Icon Icon { get; set; }
        }
    }
}
