using DorvaLin.Core.DSL.Model.Context.Item;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithDependency : IContextItem
    {
        /// <summary>
        /// Names of the items that must be set through InitializeDependencies.
        /// </summary>
        ContextItemReferences RequiredContextItemDependencies { get; }

        /// <summary>
        /// <para>Sets the dependency context items required by this context item.</para>
        /// <para>NOTE: This is done in the LoadAsync of the hosting Context through dependency injection since
        /// there otherwise might occur a recursive loop in the context item resolution chain</para>
        /// </summary>
        /// <param name="dependencies">Context items of this contexts which are required for this context item</param>
        void InitializeDependencies(IContextItemDependencies dependencies);
    }
}
