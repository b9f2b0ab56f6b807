/*
 * Supplies the resource-name table for unselected cell backgrounds. The base converter looks up a
 * key built from a cell's session state and validation result here, then fetches the brush with
 * the resulting name from application resources.
 */
using SelraTix.Commons;
using SelraTix.Database.Validation;
using SelraTix.Models;
using System.Collections.Generic;

namespace SelraTix.Converters
{
    public class NonSelectedCellBackgroundConverter : StateSpecificCellBackgroundConverter
    {
        /// <summary>
        /// A plain Normal cell maps to NormalStateCellBackground, the same name the base converter
        /// falls back on. Errors and warnings override Normal, Added and Modified; for example,
        /// (Added, ICE_WARNING) gives WarningStateCellBackground. Deleted cells always use
        /// DeletedStateCellBackground, with or without a validation result.
        /// </summary>
        private static readonly IDictionary<BackgroundKey, string> BackgroundMap =
            new SafeKeyAccessDictionary<BackgroundKey, string>
            {
                [BackgroundKey.Create(SessionStateEnum.Normal)] = "NormalStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added)] = "AddedStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified)] = "ModifiedStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted)] = "DeletedStateCellBackground",

                [BackgroundKey.Create(SessionStateEnum.Normal, ICEValidationType.ICE_WARNING)] = "WarningStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added, ICEValidationType.ICE_WARNING)] = "WarningStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified, ICEValidationType.ICE_WARNING)] = "WarningStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted, ICEValidationType.ICE_WARNING)] = "DeletedStateCellBackground",

                [BackgroundKey.Create(SessionStateEnum.Normal, ICEValidationType.ICE_ERROR)] = "ErrorStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Added, ICEValidationType.ICE_ERROR)] = "ErrorStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Modified, ICEValidationType.ICE_ERROR)] = "ErrorStateCellBackground",
                [BackgroundKey.Create(SessionStateEnum.Deleted, ICEValidationType.ICE_ERROR)] = "DeletedStateCellBackground"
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
