using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
	public class CustomContextItemFactory : ICustomContextItemFactory
	{
		private readonly IContextItemFactory _contextItemFactory;

		public CustomContextItemFactory(IContextItemFactory contextItemFactory)
		{
			_contextItemFactory = contextItemFactory;
		}

		/// <summary>
		/// Builds the item from a fresh record definition typed by the object's ObjectType, then
		/// fills it from that object. A null coreDataObject throws before the factory is called.
		/// </summary>
		public DataObjectContextItem CreateDataObjectContextItem(
			string inAppId,
			IContext sourceContext,
			ICoreDataObject coreDataObject)
		{
			var definition = new DataObjectContextItemDefinition(coreDataObject.ObjectType);
			DataObjectContextItem dataObjectContextItem =
				CreateContextItem<DataObjectContextItem>(inAppId, sourceContext, definition);
			dataObjectContextItem.InitializeFromDataObject(coreDataObject);
			return dataObjectContextItem;
		}

		/// <summary>
		/// Builds a dossier item whose data source is a reference to the given object, not the
		/// object's loaded data.
		/// </summary>
		public DossierMassDataContextItem CreateDossierMassDataContextItem(
			string inAppId,
			IContext sourceContext,
			ICoreDataObject coreDataObject)
		{
			var definition = new DossierMassDataContextItemDefinition();
			DossierMassDataContextItem dossierMassDataContextItem = CreateContextItem<DossierMassDataContextItem>(inAppId, sourceContext, definition);
			dossierMassDataContextItem.InitializeDataObjectSource(new CoreDataObjectReference(coreDataObject));
			return dossierMassDataContextItem;
		}

		private TContextItem CreateContextItem<TContextItem>(string inAppId, IContext sourceContext, ContextItemDefinition definition) where TContextItem : class, Framework.Context.Item.IContextItem
		{
			return
				_contextItemFactory.CreateContextItem<TContextItem>(definition);
		}
	}
}
