/*
 * Toolbar button view model whose own button definition can override the caption, icon and style
 * of the underlying toolbar command item. Whenever the button leaves one of these unset, it falls
 * back to the base item's value.
 */
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Widget.Header;
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class ToolbarCommandButtonViewModel : ToolbarCommandItemViewModel, IToolbarButton
    {

        public ToolbarCommandButtonViewModel(
            ICrossDispatcher crossDispatcher,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IImageProviders imageProviders,
            ICommandHandler commandHandlerOverride = null)
            : base(crossDispatcher, commandDefinitionRepository, commandHandlerFactory, dateTimeInfoProvider, imageProviders, commandHandlerOverride)
        {
        }

        /// <summary>
        /// The overrides below use this without a null check, so they require Definition to be a
        /// button definition.
        /// </summary>
        public IToolbarCommandButtonDefinition ButtonDefinition => Definition as IToolbarCommandButtonDefinition;

        public Color? TintColor { get; set; }

        protected override string GetDefinitionCaption()
        {
            // The caption is read as a plain value property; a null or empty value falls back to
            // the base caption.
            var buttonDefinitionCaption = ((AbstractValueProperty<string>)ButtonDefinition.Caption)?.Value;
            if (string.IsNullOrEmpty(buttonDefinitionCaption))
            {
                buttonDefinitionCaption = base.GetDefinitionCaption();
            }

            return buttonDefinitionCaption;
        }

        protected override CrossIcon GetDefinitionIcon()
        {
            // The button icon is resolved for the owning form's InAppId, which is null when there
            // is no owner form.
            return ButtonDefinition.Icon == null
                ? base.GetDefinitionIcon()
                : ButtonDefinition.Icon.GetValue(OwnerForm?.InAppId);
        }

        protected override ButtonStyle GetDefinitionButtonStyle()
        {
            // NONE marks a style left unset; only then is the base item's style used.
            return ButtonDefinition.Style != ButtonStyle.NONE
                ? ButtonDefinition.Style
                : base.GetDefinitionButtonStyle();
        }

    }
}
