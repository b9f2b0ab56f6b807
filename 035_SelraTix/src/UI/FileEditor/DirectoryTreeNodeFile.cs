/*
 * Wraps one database row as a file item in the directory tree. It exposes the File, FileName,
 * Component_, FileSize, Version and Attributes cells as string properties that read and write the
 * row directly. FileName is shown as the target name and formatted on write, IsVBSFile is derived
 * from it, and IsPermissionsApplied is a flag kept only on the wrapper, not in the row.
 */
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using System;

namespace SelraTix.UI.FileEditor
{
    public class DirectoryTreeNodeFile : NotifyPropertyChangedSupport
    {
        private readonly MsiDataRow _underliningRow;
        private bool _isPermissionsApplied;

        public DirectoryTreeNodeFile(MsiDataRow underliningRow)
        {
            _underliningRow = underliningRow;
        }

        public string FileKey
        {
            get { return _underliningRow["File"].ValueAsString(); }
            set
            {
                _underliningRow["File"].Value = value;
                OnPropertyChanged("FileKey");
            }
        }

        public string FileName
        {
            // Returns DbFileNameUtils.GetTargetName of the stored value, not the raw cell text.
            get { return DbFileNameUtils.GetTargetName(_underliningRow["FileName"].ValueAsString()); }
            set
            {
                // An unchanged value skips the write, so the row keeps its stored format.
                // Otherwise the new name goes through FormatFileName with a ShortNameGenerator for
                // the FileName column of the row's table.
                if (FileName != value)
                {
                    _underliningRow["FileName"].Value = DbFileNameUtils.FormatFileName(value, new ShortNameGenerator(_underliningRow.Table, "FileName"));
                    OnPropertyChanged("FileName");
                }
                // Raised on every set, changed or not, because IsVBSFile is computed from
                // FileName.
                OnPropertyChanged("IsVBSFile");
            }
        }

        public string ComponentFK
        {
            get { return _underliningRow["Component_"].ValueAsString(); }
            set
            {
                _underliningRow["Component_"].Value = value;
                OnPropertyChanged("FileKey");
            }
        }

        public string Size
        {
            get { return _underliningRow["FileSize"].ValueAsString(); }
            set
            {
                _underliningRow["FileSize"].Value = value;
                OnPropertyChanged("FileKey");
            }
        }

        public string Version
        {
            get { return _underliningRow["Version"].ValueAsString(); }
            set
            {
                _underliningRow["Version"].Value = value;
                OnPropertyChanged("FileKey");
            }
        }

        public string Attributes
        {
            get { return _underliningRow["Attributes"].ValueAsString(); }
            set
            {
                _underliningRow["Attributes"].Value = value;
                OnPropertyChanged("FileKey");
            }
        }

        public MsiDataRow Row
        {
            get { return _underliningRow; }
        }

        /// <summary>
        /// These return the raw cell objects, for editors that need the MsiDataObject rather than
        /// its string value.
        /// </summary>
        public MsiDataObject ComponentMsiDataObject
        {
            get { return _underliningRow["Component_"]; }
        }

        public MsiDataObject AttributesMsiDataObject
        {
            get { return _underliningRow["Attributes"]; }
        }

        public bool IsPermissionsApplied
        {
            get { return _isPermissionsApplied; }
            set 
            { 
                SetProperty(ref _isPermissionsApplied, value); 
            }
        }

        public bool IsVBSFile
        {
            // Case-insensitive; false when FileName is null.
            get { return FileName?.EndsWith(".vbs", StringComparison.OrdinalIgnoreCase) ?? false; }
        }
    }
}
