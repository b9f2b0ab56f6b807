/*
 * Base view model for a permissions editor window that edits the access rules of a lock object
 * whose SDDL text is stored in the MsiLockPermissionsEx table. On construction, Init looks up the
 * SDDL row for the given lock objects and table. It parses that text through a subclass-supplied
 * security object into rule models held in AccessRules. The user then adds or removes rules, or
 * seeds them from one of two SDDL presets, and the IsRulesInitialized flag gates those start-up
 * commands. Confirm rebuilds a security object from the edited rules on a worker with a progress
 * dialog, stores the resulting SDDL in Sddl and calls the subclass through OnConfirmed, which can
 * persist it with AddOrUpdateMsiLockPermissionTable.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// T is the security object type used to parse and build SDDL, and R is the rule type it
    /// yields. Subclasses convert between R and the editable IAccessRuleModel.
    /// </summary>
    internal abstract class BasePermissionEditorViewModel<T, R> : WindowViewModel
        where T : NativeObjectSecurity
        where R : AccessRule
    {
        private IAccessRuleModel selectedAccessRule;
        /// <summary>
        /// Becomes true once the rule list has a starting point: loaded SDDL, a preset, a manual
        /// start or an added rule. While it is false, the three start-up commands are enabled.
        /// </summary>
        private bool isRulesInitialized;

        /// <summary>
        /// Convenience constructor for a single lock object.
        /// </summary>
        public BasePermissionEditorViewModel(string lockObject, string tableName) : this(lockObject.ToSingletonList(), tableName)
        {
        }

        public BasePermissionEditorViewModel(IEnumerable<string> lockObjects, string tableName)
        {
            AccessRules = new ObservableList<IAccessRuleModel>();

            ConfirmCommand = new AsyncCommandDelegate(Confirm, CanConfirm);
            CancelCommand = new CommandDelegate(Cancel);
            AddRuleCommand = new CommandDelegate(AddRule);
            RemoveRuleCommand = new CommandDelegate(RemoveRule, CanRemoveRule);
            ManuallyAddRulesCommand = new CommandDelegate(ManuallyAddRules, CanManuallyAddRules);
            AddDefaultRulesCommand = new CommandDelegate(AddDefaultRules, CanAddDefaultRules);
            AddDefaultAndUserRulesCommand = new CommandDelegate(AddDefaultAndUserRules, CanAddDefaultAndUserRules);

            // Init runs before the selection is set, so the first loaded rule, if any, becomes
            // selected. With no rules, SelectedAccessRule stays null.
            Init(lockObjects, tableName);
            SelectedAccessRule = AccessRules.FirstOrDefault();
        }

        protected abstract T NewSecurityObject();
        protected abstract R NewRule(IAccessRuleModel ruleModel);
        /// <summary>
        /// Builds a new rule model for a principal chosen in the add-principal dialog.
        /// </summary>
        protected abstract IAccessRuleModel NewRuleModel(string sid);
        protected abstract IAccessRuleModel NewRuleModel(R rule);
        /// <summary>
        /// Reads the rules from a parsed security object. It is used both to fill the list and to
        /// find the SIDs to purge on confirm.
        /// </summary>
        protected abstract IEnumerable<R> GetAccesRules(T securityObject);
        protected abstract void OnConfirmed();
        /// <summary>
        /// Each preset's SDDL replaces Sddl and is parsed into rules.
        /// </summary>
        protected abstract string GetDefaultSDDL();
        protected abstract string GetDefaultAndUserSDDL();

        #region Commands

        public ICommand ConfirmCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand AddRuleCommand { get; }
        public ICommand RemoveRuleCommand { get; }
        public ICommand ManuallyAddRulesCommand { get; }
        public ICommand AddDefaultRulesCommand { get; }
        public ICommand AddDefaultAndUserRulesCommand { get; }

        #endregion Commands

        #region Properties

        public ObservableList<IAccessRuleModel> AccessRules { get; }

        public IAccessRuleModel SelectedAccessRule
        {
            get
            {
                return selectedAccessRule;
            }
            set
            {
                SetProperty(ref selectedAccessRule, value);
            }
        }

        public bool IsRulesInitialized
        {
            get
            {
                return isRulesInitialized;
            }
            set
            {
                SetProperty(ref isRulesInitialized, value);
            }
        }

        /// <summary>
        /// The allow/deny choices offered for each rule, taken from the shared PermissionConstants
        /// list.
        /// </summary>
        public IReadOnlyCollection<AccessControlType> AccessControlTypes
        {
            get { return PermissionConstants.AccessControlTypeList; }
        }

        #endregion

        /// <summary>
        /// Set at the start of Confirm, before the work runs, so it stays true even if applying
        /// fails.
        /// </summary>
        public bool Confirmed { get; protected set; }

        /// <summary>
        /// SDDL loaded from the table or from a preset; after Confirm, it holds the rebuilt
        /// descriptor.
        /// </summary>
        public string Sddl { get; protected set; }

        /// <summary>
        /// Set only when exactly one matching permissions row is found.
        /// </summary>
        public string LockObject { get; protected set; }

        private void Init(IEnumerable<string> lockObjects, string tableName)
        {
            // If the table is absent, nothing is loaded and the editor starts without rules.
            var permissionsTable = MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx");

            if (permissionsTable != null)
            {
                // Each lock object is queried in order, and only those with at least one matching
                // row are kept. Because Select is lazy, FirstOrDefault stops at the first lock
                // object that has rows. For example, with lock objects A and B and rows only for
                // B, recordList holds B's rows.
                var recordListForObjects = lockObjects.Select(lockObject =>
                    {
                        return permissionsTable
                            .FindRows().Where("Table", tableName)
                            .Where("LockObject", lockObject)
                            .GetResultList();
                    })
                    .Where(resultsPerLock => resultsPerLock.IsNotEmpty()
                    );

                var recordList = recordListForObjects
                    .FirstOrDefault();

                // One row means its SDDL and lock object are adopted. More than one row for the
                // same table and lock object is ambiguous and aborts construction. No row leaves
                // Sddl unset.
                if (recordList != null && recordList.Count == 1)
                {
                    Sddl = recordList.First()["SDDLText"].ValueAsString();
                    LockObject = recordList.First()["LockObject"].ValueAsString();
                }
                else if (recordList != null && recordList.Count > 1)
                {
                    var lockObject = recordList.First()["LockObject"].ValueAsString();
                    throw new AppRuntimeException($"Multiple permission objects defined for object with key = {lockObject}");
                }
            }

            // Only found SDDL fills the list. Otherwise IsRulesInitialized stays false and the
            // user has to pick a start-up option.
            if (Sddl.IsNotEmpty())
            {
                InitRulesFromSDDL(Sddl);
                IsRulesInitialized = true;
            }
        }

        /// <summary>
        /// Parses sddl into a new security object and adds one rule model per rule it yields.
        /// Entries already in AccessRules are not cleared.
        /// </summary>
        protected void InitRulesFromSDDL(string sddl)
        {
            T securityObject = NewSecurityObject();
            securityObject.SetSecurityDescriptorSddlForm(sddl, AccessControlSections.All);

            IEnumerable<IAccessRuleModel> ruleModels = GetAccesRules(securityObject).Select(rule => NewRuleModel(rule));
            AccessRules.AddRange(ruleModels);
        }

        protected async Task Confirm()
        {
            Confirmed = true;

            var workerWithDialog = new WorkerWithProgressDialog();
            workerWithDialog.SetMessage("Applying permissions...");
            await workerWithDialog.ExecuteAction(() =>
            {
                try
                {
                    // Application events are suppressed while the descriptor is rebuilt and
                    // re-enabled in finally. One PermissionsAppliedEvent is then published,
                    // whether or not the work succeeded.
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();

                    T securityObject = NewSecurityObject();

                    // Starting from the existing SDDL keeps its other sections. Only the access
                    // rules reported by GetAccesRules are purged, so the edited list becomes the
                    // source of the rules that are added back.
                    if (Sddl.IsNotEmpty())
                    {
                        // Remove all existing rules
                        securityObject.SetSecurityDescriptorSddlForm(Sddl, AccessControlSections.All);

                        // SetAccessRuleProtection MUST be called to use PurgeAccessRules method
                        var isProtected = securityObject.AreAccessRulesProtected;
                        // Protecting without preserving drops inherited entries, so only explicit
                        // rules remain to be purged.
                        securityObject.SetAccessRuleProtection(true, false);

                        // SIDs are de-duplicated so each principal is purged once. For example,
                        // three rules covering two SIDs cause two purges.
                        foreach (var sid in GetAccesRules(securityObject).Select(rule => rule.IdentityReference.Value).Distinct().Select(sidValue => new SecurityIdentifier(sidValue)))
                        {
                            securityObject.PurgeAccessRules(sid);
                        }

                        // Restores the protection state that was read before the purge.
                        securityObject.SetAccessRuleProtection(isProtected, true);
                    }

                    // Every rule in the list is added, in list order, through the reflection
                    // helper.
                    foreach (IAccessRuleModel ruleModel in AccessRules)
                    {
                        AddRuleToSecurity(securityObject, NewRule(ruleModel));
                    }

                    // The rebuilt descriptor replaces Sddl before OnConfirmed runs, so the
                    // subclass sees the new value.
                    Sddl = securityObject.GetSecurityDescriptorSddlForm(AccessControlSections.All);

                    OnConfirmed();
                }
                catch (Exception ex)
                {
                    // Errors are normalised to AppRuntimeException. App errors pass through
                    // unchanged, reflection wrappers are unwrapped to the inner message, and
                    // anything else is wrapped with its own message.
                    if (ex is AppRuntimeException)
                    {
                        throw;
                    }

                    // Reflection exceptions are almost impossible to understand :(
                    if (ex is System.Reflection.TargetInvocationException)
                    {
                        throw new AppRuntimeException(ex.InnerException.Message, ex);
                    }

                    throw new AppRuntimeException(ex.Message, ex);
                }
                finally
                {
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new PermissionsAppliedEvent());
                }
            });

            // The window is closed only after the awaited work has finished.
            CloseWindow();
        }

        /// <summary>
        /// Confirm stays disabled while the list is empty, so an empty rule set is never applied.
        /// </summary>
        protected bool CanConfirm()
        {
            return AccessRules.IsNotEmpty();
        }

        /// <summary>
        /// Adds one rule by invoking the non-public instance method AddAccessRule, looked up on the
        /// runtime type of objectSecurity.
        /// </summary>
        private void AddRuleToSecurity(T objectSecurity, AccessRule rule)
        {
            /* Hack to access protected method AddAccessRule(..) in ObjectSecurity<T> by reflection*/
            try
            {
                // The security descriptor modification is done via a protected method of the class.
                // The only way to achieve this is by invoking the method by reflection.
                objectSecurity.GetType().
                    GetMethod("AddAccessRule", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
                    Invoke(objectSecurity, new object[] { rule });
            }
            // A user was added using a name (e.g. Administrator). That name was not mapped to a SID correctly.
            catch (IdentityNotMappedException)
            {
                throw new AppRuntimeException($"Failed to translate identity reference \"{rule.IdentityReference.Value}\"");
            }
        }

        protected virtual void Cancel()
        {
            CloseWindow();
        }

        protected virtual void AddRule()
        {
            // Opens a modal, owned add-principal window. A rule is added and selected only if the
            // user confirmed and a principal was returned.
            var addPrincipalViewModel = new AddPrincipalWindowViewModel();
            WindowManager.CreateWindow<AddPrincipalWindow>(addPrincipalViewModel, isOwned: true);
            addPrincipalViewModel.ShowModalWindow();

            if (addPrincipalViewModel.Confirmed && (addPrincipalViewModel.Principal != null))
            {
                IAccessRuleModel ruleModel = NewRuleModel(addPrincipalViewModel.Principal);
                AccessRules.Add(ruleModel);
                SelectedAccessRule = ruleModel;
                IsRulesInitialized = true;
            }
        }

        protected virtual void RemoveRule()
        {
            // Keeps a neighbour selected after removal. For example, removing index 1 of [a, b, c]
            // selects c, now at index 1, and removing index 2 selects the new last item, b.
            // Emptying the list, or a selection not in the list, clears the selection and
            // re-enables the start-up commands.
            var selectedIndex = AccessRules.IndexOf(SelectedAccessRule);
            AccessRules.Remove(SelectedAccessRule);

            var rulesCount = AccessRules.Count;
            if (rulesCount == 0 || selectedIndex == -1)
            {
                SelectedAccessRule = null;
                IsRulesInitialized = false;
                return;
            }

            if (selectedIndex >= rulesCount)
            {
                SelectedAccessRule = AccessRules.Last();
            }
            else if (selectedIndex >= 0)
            {
                SelectedAccessRule = AccessRules.ElementAt(selectedIndex);
            }
        }

        /// <summary>
        /// Starts from an empty list for manual editing; its only effect is to disable the start-up
        /// commands.
        /// </summary>
        protected virtual void ManuallyAddRules()
        {
            IsRulesInitialized = true;
        }

        protected virtual bool CanManuallyAddRules()
        {
            return !IsRulesInitialized;
        }

        protected virtual void AddDefaultRules()
        {
            // Preset rules are added to whatever the list already holds, and First() throws if the
            // preset yields no rules.
            Sddl = GetDefaultSDDL();
            InitRulesFromSDDL(Sddl);
            SelectedAccessRule = AccessRules.First();
            IsRulesInitialized = true;
        }

        protected virtual bool CanAddDefaultRules()
        {
            return !IsRulesInitialized;
        }

        protected virtual void AddDefaultAndUserRules()
        {
            // Same flow as AddDefaultRules, using the second preset.
            Sddl = GetDefaultAndUserSDDL();
            InitRulesFromSDDL(Sddl);
            SelectedAccessRule = AccessRules.First();
            IsRulesInitialized = true;
        }

        protected virtual bool CanAddDefaultAndUserRules()
        {
            return !IsRulesInitialized;
        }

        protected virtual bool CanRemoveRule()
        {
            return SelectedAccessRule != null;
        }

        /// <summary>
        /// Writes sddl for lockObject into the table returned by FindOrInitPredefinedTable. A row
        /// matching the table name and lock object gets its SDDLText updated. Otherwise a new row
        /// is added with a key from GenerateUniqueKey, built from lockObject and "_Permissions",
        /// and a null Condition.
        /// </summary>
        protected void AddOrUpdateMsiLockPermissionTable(string lockObject, string sddl, MsiDataTable lockTable)
        {
            var msiLockPermissionsTable = MsiDatabaseUtils.FindOrInitPredefinedTable("MsiLockPermissionsEx");

            // Check if LockPermissions are defined for this object already.
            MsiDataRow permissionRow = msiLockPermissionsTable.FindRows().Where("Table", lockTable.TableName).
                Where("LockObject", lockObject).GetSingleResult();

            if (permissionRow == null)
            {
                permissionRow = msiLockPermissionsTable.CreateRow();
                permissionRow["MsiLockPermissionsEx"].Value =
                    MsiDatabaseUtils.GenerateUniqueKey(msiLockPermissionsTable, "MsiLockPermissionsEx", lockObject, "_Permissions");
                permissionRow["LockObject"].Value = lockObject;
                permissionRow["Table"].Value = lockTable.TableName;
                permissionRow["SDDLText"].Value = sddl;
                permissionRow["Condition"].Value = null;
                msiLockPermissionsTable.AddRow(permissionRow);
            }
            else
            {
                permissionRow["SDDLText"].Value = sddl;
            }
        }
    }
}
