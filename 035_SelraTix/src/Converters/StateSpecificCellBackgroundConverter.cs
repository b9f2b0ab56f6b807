/*
 * Turns a DataGrid cell into a background brush. It reads the cell's session state and validation
 * result, builds a BackgroundKey from them, looks the key up in the resource-name table a subclass
 * supplies, and fetches that brush from the application resources. Table-editor rows are resolved
 * per cell through the column header, and table-editor tables are resolved as a whole.
 */
using SelraTix.Commons;
using SelraTix.Database.Validation;
using SelraTix.Models;
using SelraTix.ViewModels;
using SelraTix.Views.TableEditor;
using SelraTix.WPF.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelraTix.Converters
{
    public abstract class StateSpecificCellBackgroundConverter : IStateSpecificCellBackgroundConverter
    {
        private const string NormalStateCellBackground = "NormalStateCellBackground";

        public abstract IDictionary<BackgroundKey, string> GetBackgroundMap(DataGridCell cell);

        public Brush Convert(DataGridCell dataGridCell)
        {
            ResourceDictionary appResources = Application.Current.Resources;
            // A null cell or data context, or a looked-up name that is empty, falls back to the
            // NormalStateCellBackground brush.
            if (dataGridCell is not null && dataGridCell.DataContext is not null)
            {
                SessionStateEnum state = GetState(dataGridCell);
                ICEValidationType? validationType = GetValidationResultType(dataGridCell);
                string backgroundKey = GetBackgroundMap(dataGridCell)[BackgroundKey.Create(state, validationType)];
                if (backgroundKey.IsNotEmpty())
                {
                    return (Brush)appResources[backgroundKey];
                }
            }
            return (Brush)appResources[NormalStateCellBackground];
        }

        /// <summary>
        /// A row cell reports the state of the row's cell named by the column header, a table
        /// context reports the table's state, and anything else counts as Normal.
        /// </summary>
        public SessionStateEnum GetState(DataGridCell cell)
        {
            if (cell.DataContext is TableEditorRow && cell.Column is not null && cell.Column.Header is not null)
            {
                return ((TableEditorRow)cell.DataContext)[cell.Column.Header.ToString()].SessionState;
            }
            else if (cell.DataContext is TableEditorTable)
            {
                return ((TableEditorTable)cell.DataContext).SessionState;
            }
            return SessionStateEnum.Normal;
        }

        public ICEValidationType? GetValidationResultType(DataGridCell cell)
        {
            if (cell.DataContext is TableEditorRow && cell.Column is not null && cell.Column.Header is not null)
            {
                TableEditorRow editorRow = (TableEditorRow)cell.DataContext;
                TableEditorCell editorCell = editorRow[cell.Column.Header.ToString()];
                var errors = DependencyManager.Find<ICEValidationTableViewModel>().GetErrors(editorRow.Table.TableName, editorRow.PrimaryKey, editorCell.Column.ColumnName);
                if (errors.IsNotEmpty())
                {
                    // When the enclosing TableEditorView is read-only, validation colouring is
                    // dropped and only the session state decides the background.
                    if (IsCompareMode(cell))
                    {
                        return null;
                    }
                    // An error anywhere in the list wins over warnings; for example, two warnings
                    // and one error give ICE_ERROR, while two warnings alone give ICE_WARNING.
                    return errors.Select(x => x.ICEType).Contains(ICEValidationType.ICE_ERROR) ? ICEValidationType.ICE_ERROR : ICEValidationType.ICE_WARNING;
                }
            }
            else if (cell.DataContext is TableEditorTable)
            {
                TableEditorTable editorTable = (TableEditorTable)cell.DataContext;
                // For a table context, the errors of the whole table are collected by table name
                // alone.
                var errors = DependencyManager.Find<ICEValidationTableViewModel>().GetErrors(editorTable.TableName);
                if (errors.IsNotEmpty())
                {
                    if (IsCompareMode(cell))
                    {
                        return null;
                    }
                    return errors.Select(x => x.ICEType).Contains(ICEValidationType.ICE_ERROR) ? ICEValidationType.ICE_ERROR : ICEValidationType.ICE_WARNING;
                }
            }
            return null;
        }

        private bool IsCompareMode(DataGridCell cell)
        {
            // A cell with no TableEditorView ancestor is not treated as read-only.
            return cell.FindAncestor<TableEditorView>()?.IsReadOnly == true;
        }
    }
}
