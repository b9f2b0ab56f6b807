/*
 * Supplies the resource-name table for focused table-editor cells. The base converter builds a key
 * from the cell's session state and validation result, and this table turns that key into the name
 * of an application brush resource.
 */
using SelraTix.Commons;
using SelraTix.Database.Validation;
using SelraTix.Models;
using System.Collections.Generic;

namespace SelraTix.Converters
{
    public class FocusedCellBackgroundConverter : StateSpecificCellBackgroundConverter
    {
        /// <summary>
        /// Without a validation result the session state picks the name. A warning or an error
        /// overrides Normal, Added and Modified; for example, (Modified, ICE_ERROR) gives
        /// ErrorStateFocusedCellBackground. A Deleted cell always keeps
        /// DeletedStateFocusedCellBackground, whatever the validation result.
        /// </summary>
        private static readonly IDictionary<BackgroundKey, string> BackgroundMap =
            new SafeKeyAccessDictionary<BackgroundKey, string>
            {
                [BackgroundKey.Create(SessionStateEnum.Normal)] = "FocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added)] = "AddedStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified)] = "ModifiedStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted)] = "DeletedStateFocusedCellBackground",

                [BackgroundKey.Create(SessionStateEnum.Normal, ICEValidationType.ICE_WARNING)] = "WarningStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added, ICEValidationType.ICE_WARNING)] = "WarningStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified, ICEValidationType.ICE_WARNING)] = "WarningStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted, ICEValidationType.ICE_WARNING)] = "DeletedStateFocusedCellBackground",

                [BackgroundKey.Create(SessionStateEnum.Normal, ICEValidationType.ICE_ERROR)] = "ErrorStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added, ICEValidationType.ICE_ERROR)] = "ErrorStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified, ICEValidationType.ICE_ERROR)] = "ErrorStateFocusedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted, ICEValidationType.ICE_ERROR)] = "DeletedStateFocusedCellBackground"
            };

        /// <summary>
        /// Every cell passed in gets the same static table.
        /// </summary>
        public override IDictionary<BackgroundKey, string> GetBackgroundMap(System.Windows.Controls.DataGridCell cell)
        {
            return BackgroundMap;
        }
    }
}
