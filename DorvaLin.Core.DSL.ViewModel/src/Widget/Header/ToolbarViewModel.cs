/*
 * Toolbar container for a form header. A definition alignment of NONE is reported as RIGHT, and
 * any other alignment is passed through unchanged. Every child visibility change is forwarded to
 * header listeners as ItemVisibilityChanged.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class ToolbarViewModel : ContainerViewModel<IToolbarDefinition>, IFormHeaderItem
    {
        /// <inheritdoc />
        public Alignment Alignment => Definition.Alignment == Alignment.NONE
                                           ? Alignment.RIGHT
                                           : Definition.Alignment;

        /// <inheritdoc />
        public event EventHandler ItemVisibilityChanged;

        /// <inheritdoc />
        protected override void OnChildVisibilityChanged(object sender, VisibilityChangedArgs args)
        {
            // The base container handling runs first, so listeners are notified only after it has
            // processed the child's change.
            base.OnChildVisibilityChanged(sender, args);
            // Raised with empty arguments for every child change; listeners must query the toolbar
            // again to learn what changed.
            ItemVisibilityChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
