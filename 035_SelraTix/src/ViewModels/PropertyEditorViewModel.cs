/*
 * Edits rows of the Property table through the generic editor base and adds a live text filter.
 * Setting FilterText stores the text, recomputes every model's IsVisible and raises
 * IsFilterFocused. FocusFilterCommand raises the same flag, so the view can move focus to the
 * filter box.
 */
using SelraTix.Commons;
using SelraTix.Models;
using SelraTix.Presentation;
using MSI;
using System;
using System.Windows.Input;
using SelraTix.UI.Property;

namespace SelraTix.ViewModels
{
	public class PropertyEditorViewModel:GenericSmartUIEditorViewModel<PropertyEditorModel>
	{
		public PropertyEditorViewModel()
		{
			FocusFilterCommand = new CommandDelegate( () =>
			{
				IsFilterFocused = true;
			} );
		}

		protected override string GetLoadingDisplayValue()
		{
			return "Loading Property Editor";
		}

		protected override string GetManagedTableName()
		{
			return "Property";
		}

		protected override void InsertNew()
		{
			// Appends the edited row to its table. If that table is not yet part of the database,
			// the table is attached afterwards so the new row is kept.
			EditedModel.Row.Table.AddRow( EditedModel.Row,null );
			if( !EditedModel.Row.Table.AddedToDatabase )
			{
				EditedModel.Row.Table.Database.AddTable( EditedModel.Row.Table );
			}
		}

		/// <summary>
		/// An empty filter shows every row. Rows with a Property name match on that name alone.
		/// Rows without one match on Value.
		/// </summary>
		private void OnFilterTextChanged( string filterText )
		{
			// A row whose Property and Value are both empty is not touched and keeps its previous
			// visibility.
			foreach( var model in Models )
			{
				if( filterText.IsEmpty() )
				{
					model.IsVisible = true;
				}
				else
				if( model.Property.IsNotEmpty() )
				{
					// Case-insensitive substring match: the filter "ver" shows a row whose
					// Property is "ProductVersion".
					model.IsVisible = model.Property.IndexOf( filterText,StringComparison.OrdinalIgnoreCase ) >= 0;
				}
				else
				if( model.Value.IsNotEmpty() )
				{
					model.IsVisible = model.Value.IndexOf( filterText,StringComparison.OrdinalIgnoreCase ) >= 0;
				}
			}

			IsFilterFocused = true;
		}

		public ICommand FocusFilterCommand
		{
			get;
		}

		public bool IsFilterFocused
		{
			get
			{
				return isFilterFocused;
			}
			set
			{
				SetProperty( ref isFilterFocused,value,nameof( IsFilterFocused ) );
			}
		}
		private bool isFilterFocused;

		public string FilterText
		{
			get
			{
				return filterText;
			}
			set
			{
				SetProperty( ref filterText,value,nameof( FilterText ) );
				// Refilters on every set, using the value just stored.
				OnFilterTextChanged( filterText );
			}
		}
		private string filterText;
	}
}
