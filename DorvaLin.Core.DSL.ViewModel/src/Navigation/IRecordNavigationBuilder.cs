/*
 * Declares a fluent builder whose With methods return the builder for chaining; Build
 * synchronously yields the NavigationRequest.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public interface IRecordNavigationBuilder
    {
        IRecordNavigationBuilder WithExportedLinkSource(ICoreDataObject coreDataObject);

        /// <summary>
        /// TFormEvent must derive from FormEvent.
        /// </summary>
        IRecordNavigationBuilder WithFormEventHandler<TFormEvent>(FormEventHandler<TFormEvent> eventHandler)
            where TFormEvent : FormEvent;

        NavigationRequest Build();
    }
}
