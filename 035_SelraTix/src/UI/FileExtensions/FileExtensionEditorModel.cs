/*
 * Edits one row of the installer's Extension table and keeps the rows it points at in step: the
 * ProgId row named by ProgId_, that ProgId's Icon row, and the Component and Feature found from a
 * chosen file. Init copies the row's columns into backing fields and reads the icon and target
 * path from the current database. The Set methods and the two commit commands change the view
 * state at once, but they push table writes through ScheduleCommit delegates keyed by column or
 * property name. ComponentFk must be set before the target path is read, and ProgIdFk before the
 * icon is read, because both lookups use those values.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.TableReferences;
using SelraTix.UI.FileEditor;
using SelraTix.ViewModels;

namespace SelraTix.UI.FileExtensions {
    public class FileExtensionEditorModel : GenericSmartUIEditorModel {
        /// <summary>
        /// Init fills these fields without validation or change notification, while the public
        /// setters go through the base class helpers.
        /// </summary>
        private string _fileExtension;
        private string _componentFk;
        private string _featureFk;
        private string _target;
        private string _iconName;
        private Icon _icon;
        private string _progIdFk;

        public FileExtensionEditorModel(MsiDataRow row) : base(row) {
            Init();
            CommitExtensionChangeCommand = new CommandDelegate(CommitExtensionChange);
            CommitProgIdChangeCommand = new CommandDelegate(CommitProgIdChange);
        }

        public ICommand CommitExtensionChangeCommand { get; }
        public ICommand CommitProgIdChangeCommand { get; }

        [PropertyValidator(nameof(Extension), Validator = typeof(FieldRequiredValidator), Error = "Extension is required.")]
        public string Extension {
            get => _fileExtension;
            set => SetPropertyWithValidaton(ref _fileExtension, value, nameof(Extension));
        }

        [PropertyValidator(nameof(ProgIdFk), Validator = typeof(FieldRequiredValidator), Error = "ProgId is required.")]
        public string ProgIdFk {
            get => _progIdFk;
            // A non-empty ProgId reloads the icon from that ProgId's row; an empty ProgId leaves
            // the previous icon and name in place rather than clearing them.
            set => SetPropertyWithValidaton(
                       delegate(string val) {
                           _progIdFk = val;
                           if (_progIdFk.IsNotEmpty()) {
                               // Passing the fields as out arguments writes them directly and
                               // bypasses the Icon and IconName setters, so the two notifications
                               // below are raised by hand.
                               ReadIcon(out _iconName, out _icon);
                               OnPropertyChanged(nameof(IconName));
                               OnPropertyChanged(nameof(Icon));
                           }
                       },
                       value,
                       nameof(ProgIdFk)
                   );
        }

        /// <summary>
        /// Icon and IconName go through these setters only from SetIcon; every other path writes
        /// the fields directly.
        /// </summary>
        public Icon Icon {
            get => _icon;
            private set => SetProperty(ref _icon, value, nameof(Icon));
        }

        public string IconName {
            get => _iconName;
            private set => SetProperty(ref _iconName, value, nameof(IconName));
        }

        /// <summary>
        /// Component, feature and target change only through SetTarget, which is why these setters
        /// are private.
        /// </summary>
        public string ComponentFk {
            get => _componentFk;
            private set => SetPropertyWithValidaton(ref _componentFk, value, nameof(ComponentFk));
        }

        public string FeatureFk {
            get => _featureFk;
            private set => SetPropertyWithValidaton(ref _featureFk, value, nameof(FeatureFk));
        }

        [PropertyValidator(nameof(Target), Validator = typeof(FieldRequiredValidator), Error = "Executable file is required.")]
        public string Target {
            get => _target;
            private set => SetPropertyWithValidaton(ref _target, value, nameof(Target));
        }

        /// <summary>
        /// Queried on every read, so each get returns a new list of new ExtensionVerbModel wrappers
        /// over the Verb rows whose Extension_ equals the current Extension. It returns null rather
        /// than an empty list when the table, the Extension_ column or the extension is missing.
        /// </summary>
        public List<ExtensionVerbModel> Verbs {
            get {
                MsiDataTable verbTable = MsiDatabaseManager.GetDatabase()
                                                        .FindTable("Verb");
                if (verbTable.IsNotEmpty() && Extension.IsNotEmpty() && verbTable.HasColumn("Extension_")) {
                    return verbTable.FindRows()
                                     .Where("Extension_", Extension.SafeToString())
                                     .GetResultList()
                                     .Select(x => new ExtensionVerbModel(x)).ToList();
                }

                return null;
            }
        }

        /// <summary>
        /// Reloads every backing field from the row and the database, then defers to the base
        /// refresh.
        /// </summary>
        public override void Refresh() {
            Init();
            base.Refresh();
        }

        /// <summary>
        /// Shows the new icon at once and schedules the database writes. When no name is given, one
        /// is generated from the Icon table's Name column if that table exists, and the fixed
        /// "Icon.ico" is used otherwise.
        /// </summary>
        public void SetIcon(string iconName, Icon icon) {
            Icon = icon;
            if (iconName.IsEmpty()) {
                MsiDataTable iconTable = MsiDatabaseManager.GetDatabase()
                                                        .FindTable("Icon");
                if (iconTable != null) {
                    UniqueColumnValueGenerator generator = new UniqueColumnValueGenerator(iconTable, "Name", ".ico", true);
                    IconName = generator.GenerateUniqueFor("Icon");
                } else {
                    IconName = "Icon.ico";
                }
            } else {
                IconName = iconName;
            }

            // The delegate captures the icon argument but reads IconName and ProgIdFk when it
            // runs, so changes to those properties before the commit affect what is written.
            ScheduleCommit(
                           "Icon",
                           delegate {
                               string stringIconName = IconName;
                               if (IconName.IsNotEmpty()) {
                                   MsiDataTable iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
                                   MsiDataRow iconRow = iconTable.FindRows()
                                                              .Where("Name", stringIconName)
                                                              .GetSingleResult();
                                   // An existing Icon row with the same name is reused as it is,
                                   // and its image data is not replaced with the new icon.
                                   if (iconRow == null) {
                                       using MemoryStream stream = new MemoryStream();
                                       icon.Save(stream);
                                       // Rewound after saving so the Data column reads the icon
                                       // from its start.
                                       stream.Seek(0, SeekOrigin.Begin);
                                       iconRow = iconTable.CreateRow();
                                       iconRow["Name"].Value = stringIconName;
                                       iconRow["Data"].Value = stream;
                                       iconTable.AddRow(iconRow);
                                   }
                               }

                               MsiDataTable progIdTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ProgId");
                               MsiDataRow progIdRow = progIdTable.FindRows()
                                                              .Where("ProgId", ProgIdFk)
                                                              .GetSingleResult();

                               // Either updates the ProgId's icon reference or creates the ProgId
                               // row with icon index 0, so the ProgId ends up pointing at the icon
                               // in both cases.
                               if (progIdRow != null) {
                                   progIdRow["Icon_"].Value = stringIconName;
                               } else {
                                   progIdRow = progIdTable.CreateRow();
                                   progIdRow["ProgId"].Value = ProgIdFk;
                                   progIdRow["Icon_"].Value = stringIconName;
                                   progIdRow["IconIndex"].Value = 0;
                                   progIdTable.AddRow(progIdRow);
                               }
                           }
                          );
            OnPropertyChanged(nameof(Icon));
        }

        /// <summary>
        /// Picks the executable by file key. The file must be the key path of some component, which
        /// then supplies ComponentFk and, through FeatureComponents, FeatureFk.
        /// </summary>
        public void SetTarget(string fileKey) {
            MsiDataRow component = MsiDatabaseManager.GetDatabase()
                                                     ?.FindTable("Component")
                                                     ?.FindRows()
                                                     .Where("KeyPath", fileKey)
                                                     .GetSingleResult();
            // Also reached when the database or the Component table is absent, because the
            // null-conditional chain then yields null.
            if (component == null) {
                throw new AppRuntimeException("Selected File is not keypath for any component.");
            }

            string componentFk = component["Component"].ValueAsString();
            ComponentFk = componentFk;
            ScheduleCommit("Component_", componentFk);

            MsiDataRow feature = MsiDatabaseManager.GetDatabase()
                                                   .FindTable("FeatureComponents")
                                                   .FindRows()
                                                   .Where("Component_", componentFk)
                                                   .GetSingleResult();
            // A component with no feature mapping leaves FeatureFk and its column untouched.
            if (feature.IsNotEmpty()) {
                string featureId = feature["Feature_"].ValueAsString();
                FeatureFk = featureId;
                ScheduleCommit("Feature_", featureId);
            }

            // Read last because ReadTarget resolves the file through the ComponentFk set above.
            Target = ReadTarget();
        }

        /// <summary>
        /// Field order matters: ReadTarget reads ComponentFk and ReadIcon reads ProgIdFk, so both
        /// must be loaded first.
        /// </summary>
        private void Init() {
            _fileExtension = Row["Extension"].ValueAsString();
            _progIdFk = Row["ProgId_"].ValueAsString();
            _componentFk = Row["Component_"].ValueAsString();
            _featureFk = Row["Feature_"].ValueAsString();
            _target = ReadTarget();
            ReadIcon(out _iconName, out _icon);
        }

        /// <summary>
        /// Follows the ProgId row to its Icon_ name, then the Icon row to its Data stream, and
        /// extracts the first image. A missing table, column, row or value returns early with what
        /// has been found so far, so a name can come back without an icon.
        /// </summary>
        private void ReadIcon(out string iconName, out Icon icon) {
            iconName = null;
            icon = null;
            if (ProgIdFk.IsEmpty()) {
                return;
            }

            MsiDataTable progIdTable = MsiDatabaseManager.GetDatabase()
                                                         .FindTable("ProgId");
            if (progIdTable == null || !progIdTable.HasColumn("Icon_")) {
                return;
            }

            iconName = progIdTable.FindRows()
                                  .Where("ProgId", ProgIdFk)
                                  .GetSingleResult()
                                  ?["Icon_"]
                                  .ValueAsString();

            if (iconName.IsEmpty()) {
                return;
            }

            MsiDataTable iconTable = MsiDatabaseManager.GetDatabase()
                                                       .FindTable("Icon");
            if (iconTable == null || !iconTable.HasColumn("Name")) {
                return;
            }

            // IconName reads _iconName, which matches the iconName out value only because both
            // callers pass _iconName as that argument.
            MsiDataRow iconRow = iconTable.FindRows()
                                          .Where("Name", IconName)
                                          .GetSingleResult();
            if (iconRow == null) {
                return;
            }

            MsiStream stream = (MsiStream)iconRow["Data"].Value;
            if (stream == null) {
                return;
            }

            // The stream is disposed after extraction, so only the extracted icon outlives this
            // method.
            using (stream) {
                icon = IconExtractor.ExtractIcons(stream)
                                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Asks the file editor's directory tree for the install path of the component's key-path
        /// file. GetFileFromComponent returns null when any link is missing, and that null is
        /// passed on as it is.
        /// </summary>
        private string ReadTarget() {
            return DependencyManager.Find<FileEditorViewModel>()
                                                   .DirectoryTree.GetMsiTargetPath(GetFileFromComponent());
        }

        /// <summary>
        /// Walks ComponentFk to its Component row, takes the KeyPath, and looks it up as a File
        /// key. Returns null if the component, the File table or the file row is missing.
        /// </summary>
        private MsiDataRow GetFileFromComponent() {
            MsiDataRow component = MsiDatabaseManager.GetDatabase()
                                                     .FindTable("Component")
                                                     ?.FindRows()
                                                     .Where("Component", ComponentFk)
                                                     .GetSingleResult();
            if (component != null) {
                string fileId = component["KeyPath"].ValueAsString();
                MsiDataRow file = MsiDatabaseManager.GetDatabase()
                                                    .FindTable("File")
                                                    ?.FindRows()
                                                    .Where("File", fileId)
                                                    .GetSingleResult();
                if (file.IsNotEmpty()) {
                    return file;
                }
            }

            return null;
        }

        /// <summary>
        /// Validates first and does nothing if there are errors, so an invalid extension is never
        /// scheduled.
        /// </summary>
        private void CommitExtensionChange() {
            ValidateProperty(nameof(Extension));
            if (GetErrors(nameof(Extension)).IsNotEmpty()) {
                return;
            }

            ScheduleCommit(
                           "Extension",
                           () => {
                               MsiDataObject extension = Row["Extension"];
                               // A row already in the table is changed through the cascade view
                               // model, which receives the column object and not just the value; a
                               // row not yet added simply takes the value.
                               if (Row.AddedToTable) {
                                   DependencyManager.Find<CascadeActionViewModel>()
                                                    .UpdateAsync(extension, Extension, false);
                               } else {
                                   extension.Value = Extension;
                               }
                           }
                          );
        }

        /// <summary>
        /// Example: changing the ProgId from A to B sets ProgId_ to B and creates a ProgId row B if
        /// none exists, copying the current icon name with index 0. It then deletes row A only if
        /// nothing else references it.
        /// </summary>
        private void CommitProgIdChange() {
            ValidateProperty(nameof(ProgIdFk));
            if (GetErrors(nameof(ProgIdFk)).IsNotEmpty()) {
                return;
            }

            ScheduleCommit(
                           nameof(ProgIdFk),
                           () => {
                               // Captured before the overwrite so the old ProgId row can still be
                               // found for clean-up.
                               string oldProgId = Row["ProgId_"].ValueAsString();
                               Row["ProgId_"].Value = ProgIdFk;

                               MsiDataTable progIdTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ProgId");
                               MsiDataRow progIdRow = progIdTable.FindRows()
                                                              .Where("ProgId", _progIdFk)
                                                              .GetSingleResult();
                               if (progIdRow == null) {
                                   progIdRow = progIdTable.CreateRow();
                                   progIdRow["ProgId"].Value = _progIdFk;
                                   if (IconName.IsNotEmpty()) {
                                       progIdRow["Icon_"].Value = IconName;
                                       progIdRow["IconIndex"].Value = 0;
                                   }

                                   progIdTable.AddRow(progIdRow);
                               }

                               // ProgId_ already holds the new value, so this row no longer
                               // carries the old id when references to it are collected.
                               if (oldProgId.IsNotEmpty()) {
                                   MsiDataRow oldProgIdRow = progIdTable.FindRows()
                                                                      .Where("ProgId", oldProgId)
                                                                      .GetSingleResult();
                                   if (oldProgIdRow == null) {
                                       return;
                                   }

                                   IEnumerable<TrackedReference> references = new MsiTableRelationshipBuilder().BuildReferences(oldProgIdRow);
                                   if (!references.Any()) {
                                       progIdTable.DeleteRow(oldProgIdRow);
                                   }
                               }
                           }
                          );
        }
    }
}
