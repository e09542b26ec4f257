/*
 * View-based object with type identity, view kind and name, view data and typed field access;
 * IsPartial marks instances that ICoreViewObjectFactory.CreateAsync can complete.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Views;

namespace DorvaLin.Core.Framework.Data
{
    public interface ICoreViewObject : ICoreXrmObject
    {
        bool IsPartial { get; }

        /// <summary>
        /// e.g. 'ListView', or 'FantasticUserDefinedView'
        /// </summary>
        string ViewKind { get; }

        string ViewName { get; }

        IViewData Data { get; }

        T GetField<T>(FieldName fieldName);
    }
}
