/*
 * Copies a TASK's plain internal notes into the formatted notes on the Gw backend. The copy
 * happens at save time and only when the formatted notes are empty.
 */
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	/// <summary>
	/// Übernimmt beim Speichern die internen Notizen als formatierte Notizen, wenn diese leer sind.
	/// </summary>
	[CoreDataObjectListener("TASK", Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
	public class TicketInernalNotesListener : CoreDataObjectListenerBase
	{
		/// <summary>
		/// Both fields are captured in OnCreate and kept on the listener instance, so OnBeforeSave
		/// depends on OnCreate having run for an editing object.
		/// </summary>
		private ICoreField _plainTextInternalNotesField;
		private ICoreField _formattedInternalNotesField;

		public override void OnCreate(ICoreDataObject coreDataObject)
		{
			if (!coreDataObject.IsEditingObject)
			{
				return;
			}

			_plainTextInternalNotesField = coreDataObject[FieldNames.Task.InternalNotes];
			_formattedInternalNotesField = coreDataObject[FieldNames.Task.InternalNotesFormatted];
		}

		public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
		{
			// The base handling runs before the copy.
			await base.OnBeforeSave(coreDataObject);

			// When the fields were never captured, for example because the object was not being
			// edited, the save goes ahead with no copy.
			if (_plainTextInternalNotesField == null || _formattedInternalNotesField == null)
			{
				return;
			}

			var formattedInternalNotes = _formattedInternalNotesField.GetValue<string>();

			if (!string.IsNullOrEmpty(formattedInternalNotes))
			{
				return;
			}

			var plainTextInternalNotes = _plainTextInternalNotesField.GetValue<string>();
			// The plain notes are copied even when they are null or empty.
			_formattedInternalNotesField.SetValue(plainTextInternalNotes);
		}
	}
}
