/*
 * Data object owned by a parent, with persistence state, a dirty marker and an internal
 * added-to-parent hook; OnBeforeSaveAsync is redeclared public.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data
{
    public interface IDependentCoreDataObject : ICoreDataObject, ICoreXrmObject
    {
        bool IsPersisted { get; }

        ICoreDataObject Parent { get; }

        new Task OnBeforeSaveAsync();

        void MarkAsDirty();

        internal void OnAddedToParent();
    }
}
