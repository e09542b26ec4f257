/*
 * Removes three fields from GWOPPORTUNITYPOS records on the Open backend, both when a data object
 * is set and again just before save. Fields that reappear in between are therefore stripped before
 * the base class's save handling runs.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	/// <summary>
	/// Entfernt Felder, die der Server nicht akzeptiert.
	/// 
	/// hier: GWOPPORTUNITYPOS
	/// </summary>
	[CoreDataObjectListener("GWOPPORTUNITYPOS", Backend = LorleRix.Backend.Server.XrmBackend.Open)]
	public class OpportunityPositionFieldRemoveListenerOpen : CoreDataObjectListenerBase
	{
		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			RemoveFieldsNotAcceptedByTheServer(coreDataObject);
		}

		public override Task OnBeforeSave(ICoreDataObject coreDataObject)
		{
			RemoveFieldsNotAcceptedByTheServer(coreDataObject);

			// Removal comes first, so the base handler already sees the reduced field set.
			return base.OnBeforeSave(coreDataObject);
		}

		private void RemoveFieldsNotAcceptedByTheServer(ICoreDataObject coreDataObject)
		{
			RemoveField(coreDataObject, (FieldName)"FOREIGNEDITPERMISSION");
			RemoveField(coreDataObject, (FieldName)"ISGROUP");
			RemoveField(coreDataObject, (FieldName)"POSITIONINGROUP");
		}

		private void RemoveField(ICoreDataObject coreDataObject, FieldName fieldName)
		{
			// Acts on the wrapped data object directly rather than through the core field
			// accessors.
			coreDataObject.WrappedDataObject.RemoveField(fieldName);
		}
	}
}
