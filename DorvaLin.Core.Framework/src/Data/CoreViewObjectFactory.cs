/*
 * Wraps view objects in ICoreViewObject instances, each paired with an object type definition
 * taken from the repository. CreatePartial wraps the given object as it is, while both CreateAsync
 * overloads may first fetch the complete view object from the backend by type name and GGUID. If
 * the GGUID is missing or the backend call fails, the loaded object is null and the factory keeps
 * the object it was given.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
	internal class CoreViewObjectFactory : ICoreViewObjectFactory
	{
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IBackend _backend;

		public CoreViewObjectFactory(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IBackend backend)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_backend = backend;
		}

		public ICoreViewObject CreatePartial(IViewObject viewObject, ObjectType objectType = null)
		{
			var objectTypeDefinition = GetObjectTypeDefinition(viewObject.ObjectTypeName, objectType);

			return new CoreViewObject(viewObject, objectTypeDefinition);
		}

		public async Task<ICoreViewObject> CreateAsync(IViewObject viewObject, ObjectType objectType = null)
		{
			// A full load is attempted only when the view data field is missing and the GGUID
			// parses; otherwise the passed object is wrapped unchanged.
			if(!viewObject.ContainsField(FieldNames.ViewObject.ViewData) && GUID.TryParse(viewObject.GGUID, out var guid))
			{
				var loadedViewObject = await LoadCompleteViewObjectAsync(viewObject.ObjectTypeName, guid);

				if (loadedViewObject != null)
				{
					viewObject = loadedViewObject;
				}
			}

			var objectTypeDefinition = GetObjectTypeDefinition(viewObject.ObjectTypeName, objectType);
			var coreViewObject = new CoreViewObject(viewObject, objectTypeDefinition);

			return coreViewObject;
		}

		/// <summary>
		/// Objects that are not partial are returned as the same instance, so calling this
		/// repeatedly is cheap once an object is complete.
		/// </summary>
		public async Task<ICoreViewObject> CreateAsync(ICoreViewObject potentialPartialCoreViewObject)
		{
			if (!potentialPartialCoreViewObject.IsPartial)
			{
				return potentialPartialCoreViewObject;
			}

			var viewObject = await LoadCompleteViewObjectAsync(potentialPartialCoreViewObject.ObjectTypeName,
				potentialPartialCoreViewObject.GGUID);

			if (viewObject == null)
			{
				return potentialPartialCoreViewObject;
			}

			// Reuses the definition already resolved for the partial object instead of looking it
			// up again, so an explicit ObjectType chosen earlier is kept.
			return new CoreViewObject(viewObject, potentialPartialCoreViewObject.ObjectTypeDefinition);
		}

		private IObjectTypeDefinition GetObjectTypeDefinition(ObjectTypeName objectTypeName,
			ObjectType explicitObjectType)
		{
			// Lookup order is explicit ObjectType, then type name, then a fallback definition. An
			// explicit type with no registered definition drops through to the name lookup.
			if (explicitObjectType != null)
			{
				if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(explicitObjectType, out var objectByObjectType))
				{
					return objectByObjectType;
				}
			}

			if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectByTypeName))
			{
				return objectByTypeName;
			}

			return _objectTypeDefinitionRepository.CreateFallbackObjectTypeDefinition(objectTypeName);
		}
		
		private async Task<IViewObject> LoadCompleteViewObjectAsync(ObjectTypeName objectTypeName,
			GUID guid)
		{
			if (guid == null)
			{
				return null;
			}

			try
			{
				return await _backend.GetViewObject(
					objectTypeName, 
					guid);
			}
			catch
			{
				return null;
			}
		}
	}
}
