using System;
using SelraTix.Database;
using SelraTix.Msi.Builder;

namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// Removes a path below the user profiles at uninstall (MP_RemoveFromUserProfile.dll): from the
    /// profiles of existing users and/or the default profile. Target holds
    /// "path=…|deleteFromUsers=…|deleteFromDefault=…".
    /// </summary>
    public class PredefinedCARemoveFromUserProfileViewModel : PredefinedCABaseViewModel
    {
        public static readonly string Id = "MP_SetRemoveFromUserProfile";
        public static readonly string DisplayName = "Remove from UserProfile";

        private string _userProfileSubPath;
        private bool _isDeleteFromUsers;
        private bool _isDeleteFromDefault;
        private bool _isReading;

        public PredefinedCARemoveFromUserProfileViewModel(MsiDataRow row) : base(row)
        {
        }

        public static string SelectionName => DisplayName;

        public string UserProfileSubPath
        {
            get => _userProfileSubPath;
            set => SetProperty(ref _userProfileSubPath, value);
        }

        public bool IsDeleteFromUsers
        {
            get => _isDeleteFromUsers;
            set
            {
                SetProperty(ref _isDeleteFromUsers, value);
                WriteArguments();
            }
        }

        public bool IsDeleteFromDefault
        {
            get => _isDeleteFromDefault;
            set
            {
                SetProperty(ref _isDeleteFromDefault, value);
                WriteArguments();
            }
        }

        public static void AddCustomAction(string userProfileSubPath = "AppData\\Roaming\\[FOLDER]", bool deleteFromDefault = false)
        {
            var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable(CustomActionsEditorViewModel.CustomActionTableName);
            var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(BinaryManager.TableName);

            PredefinedActions.AddBinary("MP_RemoveFromUserProfile.dll", binaryTable);
            PredefinedActions.AddPredefinedCustomAction(customActionTable, "MP_RemoveFromUserProfile", Id, "MP_RemoveFromUserProfile.dll", "RemoveFromUserProfile",
                $"path={userProfileSubPath}|deleteFromUsers=True|deleteFromDefault={deleteFromDefault}", "REMOVE~=\"ALL\"", 2605);
        }

        public override string GetId() => Id;

        public override string GetDisplayName() => DisplayName;

        protected override void ReadArguments()
        {
            try
            {
                _isReading = true;
                UserProfileSubPath = GetCAParamValue("path=");
                IsDeleteFromUsers = bool.TryParse(GetCAParamValue("deleteFromUsers="), out var users) && users;
                IsDeleteFromDefault = bool.TryParse(GetCAParamValue("deleteFromDefault="), out var defaultProfile) && defaultProfile;
            }
            finally
            {
                _isReading = false;
            }
        }

        protected override void WriteArguments()
        {
            if (_isReading)
            {
                return;
            }

            Target = $"path={UserProfileSubPath}|deleteFromUsers={IsDeleteFromUsers}|deleteFromDefault={IsDeleteFromDefault}";
        }
    }
}
