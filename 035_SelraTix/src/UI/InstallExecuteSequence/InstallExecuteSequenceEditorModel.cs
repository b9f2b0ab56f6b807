/*
 * Edits one row of the InstallExecuteSequence table: the user classifies its action as custom or
 * standard, picks an action that is not yet scheduled, and sets a condition and a sequence number.
 * The action type is not stored in the row; it is derived from whether the row's Action appears in
 * the CustomAction table, and it is recomputed on construction, in Refresh and in
 * RefreshActionType. ActionName and Condition are written to the row directly, while Sequence text
 * is kept locally and committed on a schedule. The nested validators cast the sender back to this
 * model to read its action type and row.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.UI.InstallExecuteSequence
{
    public class InstallExecuteSequenceEditorModel : GenericSmartUIEditorModel
    {
        public static readonly string CustomActionsType = "Custom Actions";
        public static readonly string StandardActionsType = "Standard Actions";

        /// <summary>
        /// Accepts any value Convert.ToInt16 can convert: "100" passes, while "40000" overflows
        /// Int16 and "abc" fails to parse, so both are rejected.
        /// </summary>
        private class ValidIntegerValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                try
                {
                    Convert.ToInt16(objectToValidate);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        public static readonly IReadOnlyCollection<string> ActionTypes = new List<string> { CustomActionsType, StandardActionsType };

        /// <summary>
        /// The derived action type, computed by ResolveActionType and never written to the row.
        /// </summary>
        private string _actionType;
        /// <summary>
        /// Raw Sequence text, held apart from the row so that input that fails validation can still
        /// be shown and checked.
        /// </summary>
        private string _sequence;

        public InstallExecuteSequenceEditorModel(MsiDataRow row) : base(row)
        {
            // Runs after base(row), because ResolveActionType reads ActionName from Row.
            _actionType = ResolveActionType();
            _sequence = row["Sequence"].ValueAsString();
        }

        public string ActionType
        {
            get { return _actionType; }
            set
            {
                _actionType = value;
                OnPropertyChanged(nameof(ActionType));
                // SelectableActions, IsCustomAction and IsStandardAction all depend on ActionType,
                // so the UI is told to re-read each of them.
                OnPropertyChanged(nameof(SelectableActions));
                OnPropertyChanged(nameof(IsCustomAction));
                OnPropertyChanged(nameof(IsStandardAction));
                // Revalidation here only happens for rows already added to their table.
                if (Row.AddedToTable)
                {
                    Validate();
                }
            }
        }

        public bool IsStandardAction
        {
            get { return StandardActionsType.Equals(ActionType); }
        }

        public bool IsCustomAction
        {
            get { return CustomActionsType.Equals(ActionType); }
        }

        /// <summary>
        /// The standard and custom validators each pass automatically when ActionType does not
        /// match theirs, so at most one of them constrains a given name. ActionExists rejects a
        /// name already used by another row of this table.
        /// </summary>
        [PropertyValidator("ActionName", Validator = typeof(FieldRequiredValidator), Error = "Action name cannot be empty")]
        [PropertyValidator("ActionName", Validator = typeof(StandardActionNameValidator), Error = "Selected action is not a valid standard action")]
        [PropertyValidator("ActionName", Validator = typeof(CustomActionNameValidator), Error = "Selected custom action does not exist in CustomAction table")]
        [PropertyValidator("ActionName", Validator = typeof(ActionExistsValidator), Error = "Action with this name already exists")]
        public string ActionName
        {
            get
            {
                return Row["Action"].ValueAsString();
            }
            set
            {
                SetPropertyWithValidaton((val) => Row["Action"].Value = val, value, nameof(ActionName));
            }
        }

        public string Condition
        {
            get
            {
                return Row["Condition"].ValueAsString();
            }
            set
            {
                Row["Condition"].Value = value;
                OnPropertyChanged(nameof(Condition));
            }
        }

        [PropertyValidator("Sequence", Validator = typeof(ValidIntegerValidator), Error = "Sequence must be a valid number from -32,768 to 32,767")]
        public string Sequence
        {
            get
            {
                return _sequence;
            }
            set
            {
                // Stored before validation so the getter returns exactly what was typed, even when
                // it is rejected.
                _sequence = value;
                SetPropertyWithValidaton<object>((val) =>
                {
                    // On success the new text is scheduled for commit instead of being written to
                    // Row["Sequence"] here; the row's current value is passed alongside it.
                    ScheduleCommit(nameof(Sequence), value);
                    _sequence = value;
                }, Row["Sequence"].Value, value, nameof(Sequence));
            }
        }

        /// <summary>
        /// Converts to Int32 and falls back to 0 on failure: "abc" gives 0, and "40000" gives 40000
        /// even though the Sequence validator rejects it.
        /// </summary>
        public int SequenceAsInt
        {
            get
            {
                try
                {
                    return Convert.ToInt32(_sequence);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public IEnumerable<String> AllActionTypes => ActionTypes;

        /// <summary>
        /// Yields an empty list for any ActionType other than the two labels.
        /// </summary>
        public IEnumerable<string> SelectableActions
        {
            get
            {
                if (CustomActionsType.Equals(ActionType))
                {
                    return AllCustomActions;
                }
                if (StandardActionsType.Equals(ActionType))
                {
                    return AllStandardActions;
                }
                return Enumerable.Empty<string>();
            }
        }

        public IEnumerable<string> AllCustomActions
        {
            get
            {
                IEnumerable<string> customActions = CollectActionsFromTable("CustomAction");
                IEnumerable<string> installExecuteSequenceActions = CollectActionsFromTable("InstallExecuteSequence");

                // Except drops every custom action that is already scheduled, and it also removes
                // duplicate names.
                List<string> availableActions = customActions.Except(installExecuteSequenceActions).ToList();

                // The row's own action was removed by Except because it already appears in
                // InstallExecuteSequence; adding it back keeps the current value selectable. For
                // example, a row holding "MyCA" still lists "MyCA".
                if (Row.AddedToTable)
                {
                    availableActions.Add(ActionName);
                }

                availableActions.Sort((a, b) => a.CompareTo(b));
                return availableActions;
            }
        }

        public IEnumerable<string> AllStandardActions
        {
            get
            {
                IEnumerable<string> installExecuteSequenceActions = CollectActionsFromTable("InstallExecuteSequence");
                // Standard action names come from the static lookup configuration for the
                // InstallExecuteSequence Action column, not from the database.
                IEnumerable<string> standardActions = DependencyManager.Find<CellValueLookupConfig>()
                                                                       .GetStaticValueLookups("InstallExecuteSequence", "Action")
                                                                       .SelectMany(lookup => lookup.Values)
                                                                       .Select(lookupValue => lookupValue.Value);

                List<string> availableActions = standardActions.Except(installExecuteSequenceActions).ToList();


                if (Row.AddedToTable)
                {
                    availableActions.Add(ActionName);
                }

                availableActions.Sort((a, b) => a.CompareTo(b));
                return availableActions;
            }
        }

        public IEnumerable<StaticValue> AllStandardConditions
        {
            get
            {
                // Collects condition presets from the static lookups, drops empty values, and
                // returns a read-only snapshot.
                return DependencyManager.Find<CellValueLookupConfig>()
                                        .GetStaticValueLookups("InstallExecuteSequence", "Condition")
                                        .SelectMany(x => x.Values)
                                        .Where(x => x.Value.IsNotEmpty()).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Reloads both cached fields from the row, which discards any unsaved Sequence text,
        /// before deferring to the base refresh. No property change is raised for them here.
        /// </summary>
        public override void Refresh()
        {
            _actionType = ResolveActionType();
            _sequence = Row["Sequence"].ValueAsString();
            base.Refresh();
        }

        /// <summary>
        /// Unlike Refresh, this goes through the ActionType setter, so change notifications fire
        /// and added rows are revalidated.
        /// </summary>
        public void RefreshActionType()
        {
            ActionType = ResolveActionType();
        }

        private sealed class CustomActionNameValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                // The cast requires the validated object to be an
                // InstallExecuteSequenceEditorModel.
                InstallExecuteSequenceEditorModel model = (InstallExecuteSequenceEditorModel)sender;
                if (CustomActionsType.Equals(model.ActionType))
                {
                    MsiDataTable customActionTable = model.Row.Table.Database.FindTable("CustomAction");
                    // When the CustomAction table is missing, every name is rejected while the
                    // type is Custom Actions.
                    if (customActionTable == null)
                    {
                        return false;
                    }
                    // The name is valid only if some CustomAction row has exactly this Action
                    // value.
                    return customActionTable.FindRows().Where("Action", objectToValidate.SafeToString()).LinqResultList().Any();
                }
                return true;
            }
        }

        private sealed class StandardActionNameValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                InstallExecuteSequenceEditorModel model = (InstallExecuteSequenceEditorModel)sender;
                if (StandardActionsType.Equals(model.ActionType))
                {
                    // Uses string Equals, so the match is exact and case-sensitive against the
                    // configured standard action names.
                    return DependencyManager.Find<CellValueLookupConfig>()
                                            .GetStaticValueLookups("InstallExecuteSequence", "Action")
                                            .SelectMany(lookup => lookup.Values)
                                            .Select(lookupValue => lookupValue.Value)
                                            .Where((val) => val.Equals(objectToValidate.SafeToString()))
                                            .Any();
                }
                return true;
            }
        }

        private sealed class ActionExistsValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                InstallExecuteSequenceEditorModel model = (InstallExecuteSequenceEditorModel)sender;
                // Empty names are skipped here; FieldRequiredValidator reports them instead.
                if (objectToValidate.IsNotEmpty())
                {
                    MsiDataRow withAction = model.Row.Table.FindRows().Where("Action", objectToValidate.SafeToString()).GetSingleResult();
                    // A match that is this row itself is allowed, so re-validating an unchanged
                    // name passes.
                    return withAction == null || withAction.Equals(model.Row);
                }
                return true;
            }
        }

        /// <summary>
        /// Any name not found in CustomAction, including an empty one, resolves to Standard
        /// Actions.
        /// </summary>
        private string ResolveActionType()
        {
            IEnumerable<string> customActions = CollectActionsFromTable("CustomAction");
            if (customActions != null && customActions.Contains(ActionName))
            {
                return CustomActionsType;
            }
            return StandardActionsType;
        }

        private IEnumerable<string> CollectActionsFromTable(string tableName)
        {
            // Reads from MsiDatabaseManager's current database rather than from Row.Table. A
            // missing database or table yields an empty sequence, which leaves the action lists
            // empty.
            MsiDataTable table = MsiDatabaseManager.GetDatabase()?.FindTable(tableName);
            // The query is lazy and is re-run against the table each time the result is
            // enumerated.
            return table?.Rows.Select(row => row["Action"].ValueAsString()) ?? Enumerable.Empty<string>();
        }
    }
}
