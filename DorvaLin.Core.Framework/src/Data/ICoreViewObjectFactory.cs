/*
 * Builds view objects from a domain view object: CreatePartial synchronously, CreateAsync
 * asynchronously, and a second CreateAsync that accepts a possibly partial view object.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data
{
    public interface ICoreViewObjectFactory
    {
        ICoreViewObject CreatePartial(IViewObject viewObject, ObjectType objectType = null);

        Task<ICoreViewObject> CreateAsync(IViewObject viewObject, ObjectType objectType = null);

        Task<ICoreViewObject> CreateAsync(ICoreViewObject potentialPartialCoreViewObject);
    }
}
