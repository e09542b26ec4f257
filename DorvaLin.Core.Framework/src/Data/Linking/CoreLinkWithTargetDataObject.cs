/*
 * Link whose target object is already in hand, so resolving the target needs no lookup. The core
 * data object is either passed in or created from the raw data object through the factory on first
 * use, then kept for later calls. The async getter wraps that result in a completed task, and
 * TargetEquals returns false when no object could be created.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
	internal class CoreLinkWithTargetDataObject : CoreLink
	{
		private readonly ICoreDataObjectFactory _coreDataObjectFactory;
		private readonly IDataObject _targetDataObject;
		private ICoreDataObject _targetCoreDataObject;

		internal CoreLinkWithTargetDataObject(ICoreDataObjectFactory coreDataObjectFactory, ObjectType targetObjectType, IDataObject targetDataObject, ICoreLinkDefinition linkDefinition)
			: base(targetObjectType, targetDataObject.GGUID, linkDefinition)
		{
			_coreDataObjectFactory = coreDataObjectFactory;
			_targetDataObject = targetDataObject;
		}

		internal CoreLinkWithTargetDataObject(ICoreDataObject targetCoreDataObject, ICoreLinkDefinition linkDefinition)
			: base(targetCoreDataObject.ObjectType, targetCoreDataObject.GGUID, linkDefinition)
		{
			_targetCoreDataObject = targetCoreDataObject;
			_targetDataObject = targetCoreDataObject.WrappedDataObject;
		}

		public override Task<ICoreDataObject> GetTargetCoreDataObjectAsync()
		{
			return Task.FromResult(GetTargetCoreDataObject());
		}

		public override bool TargetEquals(ICoreDataObject coreDataObject)
		{
			return GetTargetCoreDataObject()?.IsEquivalentTo(coreDataObject) ?? false;
		}

		private ICoreDataObject GetTargetCoreDataObject()
		{
			if (_targetCoreDataObject == null)
			{
				// With a null factory the target stays null, and creation is attempted again on
				// every call.
				_targetCoreDataObject = _coreDataObjectFactory?.Create(_targetDataObject, TargetObjectType);
			}

			return _targetCoreDataObject;
		}
	}
}
