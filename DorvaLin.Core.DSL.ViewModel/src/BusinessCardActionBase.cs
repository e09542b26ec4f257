/*
 * Abstract base for business-card actions exposed as bindable view models. Derived classes supply
 * the icon name, visibility, enabled state, the execute command and an OnShownAgain handler.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel
{
    public abstract class BusinessCardActionBase : BaseViewModel, IBusinessCardAction
    {
        public abstract string Icon { get; }

        public abstract bool Visibility { get; }

        public abstract bool Enabled { get; }

        public abstract System.Windows.Input.ICommand ExecuteCommand { get; }

        public abstract void OnShownAgain();
    }
}
