/*
 * Holds a group of fields together with an optional action button. The group takes its caption
 * from its definition, and that definition's field-caption setting decides whether each child that
 * has a caption shows it. When a context is applied, the definition's actions go to the button. On
 * unload, the button is unloaded and released before the base cleanup runs.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;

namespace DorvaLin.Core.DSL.ViewModel.Widget.FieldGroup
{
    public class FieldGroupViewModel : ContainerViewModel<IFieldGroupDefinition>
    {
        public string Caption { get; private set; }
        
        public CommandActionButtonViewModel ActionButton { get; private set; }

        public FieldGroupViewModel(CommandActionButtonViewModel actionButton)
        {
            ActionButton = actionButton;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The caption is copied once during initialization, so later changes to the definition
            // are not reflected here.
            Caption = Definition?.Caption;
        }

        protected override void OnAfterSetChildren()
        {
            base.OnAfterSetChildren();
            
            // Runs after the children are set, because the captioned children must exist before
            // their caption visibility can be set.
            SwitchCaptionOfChildren();
        }

        private void SwitchCaptionOfChildren()
        {
            if (Definition == null) return;

            foreach (var child in Children)
            {
                if (child is ICaptionedWidgetViewModel captionedChild)
                {
                    // Only children that implement the captioned interface are touched; all other
                    // children are left as they are.
                    captionedChild.IsCaptionVisible = Definition.ShowFieldCaptions;
                }
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            
            // The base context is applied first, so the execution context created for the actions
            // can refer to the owning form.
            if (Definition != null) ActionButton?.SetActions(Definition.Actions, new FormCommandExecutionContext(OwnerForm, this));
        }

        public override void OnUnload()
        {
            ActionButton?.OnUnload();
            // The reference is cleared after unloading so the button is not used again after this
            // group unloads.
            ActionButton = null;
            base.OnUnload();
        }
    }
}
