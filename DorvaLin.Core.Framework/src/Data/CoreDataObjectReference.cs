/*
 * Refers to a core data object by type and GGUID, either holding an already loaded object or
 * keeping a loader that is deferred until the object is requested.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data {
	public class CoreDataObjectReference {
		public ObjectType ObjectType { get; }
		public GUID Gguid { get; }

		private readonly ICoreDataObject _coreDataObject;
		private readonly AsyncLazy<ICoreDataObject> _coreDataObjectLazy;

		/// <summary>
		/// Eager form: the lazy loader stays null, and GetAsync returns this object.
		/// </summary>
		public CoreDataObjectReference(ICoreDataObject coreDataObject) {
			_coreDataObject = coreDataObject;

			ObjectType = coreDataObject.ObjectType;
			Gguid = coreDataObject.GGUID;
		}

		/// <summary>
		/// Deferred form: type and GGUID are known without loading, and the loader runs through the
		/// AsyncLazy only when GetAsync reads its value.
		/// </summary>
		public CoreDataObjectReference(CoreDataObjectLoaderDelegate loader, ObjectType objectType, GUID gguid) {
			ObjectType = objectType;
			Gguid = gguid;

			_coreDataObjectLazy = new AsyncLazy<ICoreDataObject>(() => loader(objectType, gguid));
		}

		public async Task<ICoreDataObject> GetAsync() {
			// The held object takes precedence, so the lazy is touched only for references built
			// with a loader.
			if (_coreDataObject != null) {
				return _coreDataObject;
			}

			return await _coreDataObjectLazy.Value;
		}

		public delegate Task<ICoreDataObject> CoreDataObjectLoaderDelegate(ObjectType objectType, GUID gguid);
	}
}
