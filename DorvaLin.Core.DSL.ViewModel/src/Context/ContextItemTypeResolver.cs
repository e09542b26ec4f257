/*
 * Maps a context item definition to the context item type used at runtime, through a fixed table
 * of six pairs, for example DossierMassDataContextItemDefinition to DossierMassDataContextItem.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
	public class ContextItemTypeResolver : IContextItemTypeResolver
	{
		private readonly IDictionary<Type, Type> _contextItemTypes = new Dictionary<Type, Type>
		{
			{ typeof(DataObjectMassDataContextItemDefinition), typeof(DataObjectMassDataContextItem) },
			{ typeof(LastUsedMassDataContextItemDefinition), typeof(LastUsedMassDataContextItem) },
			{ typeof(DossierMassDataContextItemDefinition), typeof(DossierMassDataContextItem) },
			{ typeof(LinkMassDataContextItemDefinition), typeof(LinkMassDataContextItem) },
			{ typeof(DataObjectContextItemDefinition), typeof(DataObjectContextItem) },
			{ typeof(LinkedDataObjectContextItemDefinition), typeof(LinkedDataObjectContextItem) }
		};

		public Type ResolveType(ContextItemDefinition contextItemDefinition)
		{
			if(contextItemDefinition == null)
			{
				return null;
			}

			Type contextItemDefinitionType = contextItemDefinition.GetType();
			Type contextItemType;
			// The lookup uses the exact runtime type, so a subclass of a listed definition gets no
			// match. Null is returned for such a subclass, for any unlisted definition and for a
			// null definition.
			if(_contextItemTypes.TryGetValue(contextItemDefinitionType, out contextItemType))
			{
				return contextItemType;
			}

			return null;
		}
	}
}
