/*
 * Supplies the resource-name table for selected cell backgrounds. The base converter combines a
 * cell's session state and validation result into a key, looks it up here, and loads the brush
 * with that name from application resources.
 */
using SelraTix.Commons;
using SelraTix.Database.Validation;
using SelraTix.Models;
using System.Collections.Generic;

namespace SelraTix.Converters
{
    public class SelectedCellBackgroundConverter : StateSpecificCellBackgroundConverter
    {
        /// <summary>
        /// Without a validation result each session state has its own selected name. With one,
        /// Normal, Added and Modified switch to the warning or error name; for example, (Normal,
        /// ICE_ERROR) gives ErrorStateSelectedCellBackground. Deleted keeps
        /// DeletedStateSelectedCellBackground in every case.
        /// </summary>
        private static readonly IDictionary<BackgroundKey, string> BackgroundMap =
            new SafeKeyAccessDictionary<BackgroundKey, string>
            {
                [BackgroundKey.Create(SessionStateEnum.Normal)] = "SelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added)] = "AddedStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified)] = "ModifiedStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted)] = "DeletedStateSelectedCellBackground",

                [BackgroundKey.Create(SessionStateEnum.Normal, ICEValidationType.ICE_WARNING)] = "WarningStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added, ICEValidationType.ICE_WARNING)] = "WarningStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified, ICEValidationType.ICE_WARNING)] = "WarningStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted, ICEValidationType.ICE_WARNING)] = "DeletedStateSelectedCellBackground",

                [BackgroundKey.Create(SessionStateEnum.Normal, ICEValidationType.ICE_ERROR)] = "ErrorStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added, ICEValidationType.ICE_ERROR)] = "ErrorStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified, ICEValidationType.ICE_ERROR)] = "ErrorStateSelectedCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted, ICEValidationType.ICE_ERROR)] = "DeletedStateSelectedCellBackground"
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
