/*
 * Builds a record summary container that stacks its inline children vertically, with a headline
 * assembled from optional parts. LoadInitialAsync runs the base load, sets padding by block style,
 * then creates the headline widget. It collects the record-type icon, scripted progress, title,
 * subtitle and badges in that order, hands them to the headline and loads it before adding it as a
 * child. A command opens a radial menu for the primary context record. On unload the layouter is
 * released before the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.RecordIcon;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class RecordSummaryViewModel : LayoutableContainerViewModel<IRecordSummaryDefinition>
    {
        /// <summary>
        /// Padding is not fixed here; LoadInitialAsync sets it once the block style is known.
        /// </summary>
        private readonly VerticalLayouter _layouter = new VerticalLayouter
        {
            Spacing = Dimensions.RecordSummaryChildrenSpacing
        };

        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IImageProviders _imageProviders;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly IWindowManager _windowManager;

        protected override BlockStyle? ChildrenBlockStyleOverride => BlockStyle.Inline;

        public override ILayouter Layouter => _layouter;

        public RecordSummaryViewModel(IWidgetViewModelFactory widgetViewModelFactory, IImageProviders imageProviders, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
            _imageProviders = imageProviders;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // Only the Box style gets inner padding; any other style gets 0, so the content sits
            // flush with the container edge.
            _layouter.Padding = BlockStyle == BlockStyle.Box 
                ? Dimensions.RecordSummaryPadding
                : 0;

            await SetupHeadlineAsync(context);
        }

        private async Task SetupHeadlineAsync(IContext context)
        {
            // Without a headline definition, an empty HeadlineDefinition is used, so the icon,
            // progress, caption and description can still appear.
            var headlineViewModel = _widgetViewModelFactory.CreateWidgetViewModel(Definition.Headline ?? new HeadlineDefinition(), OwnerForm);

            // If the factory yields anything other than a HeadlineViewModel, including null, the
            // summary gets no headline at all.
            if (!(headlineViewModel is HeadlineViewModel headline)) return;

            var children = CollectHeadlineChildren();
            // Children are handed over before LoadInitialAsync so that loading the headline
            // already sees them.
            headline.SetChildren(children.Children, children.Title, children.Subtitle);
            await headline.LoadInitialAsync(context);

            AddChild(headline);
        }

        /// <summary>
        /// The headline's Children list keeps the order of the steps below: icon, progress, title,
        /// subtitle, badges.
        /// </summary>
        private HeadlineChildren CollectHeadlineChildren()
        {
            var result = new HeadlineChildren();

            if (Definition.ShowRecordTypeIcon)
            {
                var recordIconViewModel = new RecordIconViewModel(_imageProviders);
                // The icon widget is built directly with a blank definition rather than through
                // the factory.
                recordIconViewModel.Initialize(new BaseWidgetDefinition(), OwnerForm);
                result.Add(recordIconViewModel);
            }

            if (Definition.Progress != null)
            {
                // The progress expression is wrapped in a scripted progress definition. If the
                // factory returns another type, no progress is added.
                var progressViewModel = _widgetViewModelFactory.CreateWidgetViewModel(new ScriptedProgressDefinition { Value = Definition.Progress }, OwnerForm);
                if (progressViewModel is ScriptedProgressViewModel scriptedProgressViewModel)
                {
                    // Overrides the defaults for the compact headline layout: fixed width, left
                    // alignment, no empty-value message and a summary-specific background.
                    scriptedProgressViewModel.Configuration = new ProgressConfiguration
                    {
                        FixedWidth = Dimensions.RecordSummaryProgressSize,
                        CenterHorizontal = false,
                        DisplayEmptyMessage = false,
                        BackgroundColor = Colors.RecordSummaryProgressBackgroundColor
                    };
                    result.Add(progressViewModel);
                }
            }

            // The caption script wins over the headline's title field. The flag marks this as the
            // main title.
            if (TryCreateTitle(Definition.Headline?.Title, Definition.Caption, true, out var title))
            {
                result.AddTitle(title);
            }

            if (TryCreateTitle(Definition.Headline?.SubTitle, Definition.Description, false, out var subTitle))
            {
                result.AddSubtitle(subTitle);
            }

            if (TryCreateBadges(out var badge))
            {
                result.Add(badge);
            }

            return result;
        }

        /// <summary>
        /// Returns false only when neither a script nor a field definition is given, or the factory
        /// returns null. The field is created in View state. Display-value-only fields are wrapped
        /// in a HeadlineTitleViewModel. Other fields are returned as they are, with their caption
        /// hidden unless they are boolean fields or open-link buttons. Widgets that are not fields
        /// are returned unchanged.
        /// </summary>
        private bool TryCreateTitle(IAbstractFieldDefinition fieldDefinition, Model.Widget.Property.ScriptableProperty<string> scriptValue, bool isMainTitle, out WidgetViewModel widgetViewModel)
        {
            widgetViewModel = null;

            // The cast gives the conditional a common type. A non-null script always replaces the
            // field definition.
            var definition = (IAbstractFieldDefinition)(scriptValue == null ? fieldDefinition : new ScriptedFieldWidgetDefinition { Expression = scriptValue });

            if (definition == null) return false;

            var createdWidgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(definition, OwnerForm, null, FormState.View);

            if (createdWidgetViewModel is IFieldViewModel field)
            {
                if (IsDisplayValueOnlyTitleField(field))
                {
                    widgetViewModel = new HeadlineTitleViewModel(field, isMainTitle);
                    widgetViewModel.Initialize(new BaseWidgetDefinition(), OwnerForm);
                    return true;
                }
                else if (IsCaptionHiddenForTitleField(field))
                {
                    field.IsCaptionVisible = false;
                }
            }

            widgetViewModel = createdWidgetViewModel;

            return widgetViewModel != null;
        }

        /// <summary>
        /// A field shows only its value unless it is hyperlink-valued, boolean, a link, an
        /// open-link button or a scripted formatted field. Those kinds keep their own view model.
        /// </summary>
        private bool IsDisplayValueOnlyTitleField(IFieldViewModel fieldWidgetViewModel)
        {
            return !(fieldWidgetViewModel is IFieldWithHyperlinkValueViewModel
                || fieldWidgetViewModel is BooleanFieldViewModel
                || fieldWidgetViewModel is LinkFieldViewModel
                || fieldWidgetViewModel is OpenLinkButtonViewModel
                || fieldWidgetViewModel is Field.ScriptedField.ScriptedFormattedFieldViewModel);
        }

        /// <summary>
        /// Only reached for fields that are not display-value-only. For example, a
        /// LinkFieldViewModel loses its caption, while a BooleanFieldViewModel keeps it.
        /// </summary>
        private bool IsCaptionHiddenForTitleField(IFieldViewModel fieldWidgetViewModel)
        {
            return !(fieldWidgetViewModel is BooleanFieldViewModel
                || fieldWidgetViewModel is OpenLinkButtonViewModel);
        }

        private bool TryCreateBadges(out BadgesViewModel badgesViewModel)
        {
            badgesViewModel = null;

            // Only headline children that are badge definitions count. A missing headline yields
            // an empty sequence.
            var badgeDefinitions = Definition.Headline?.Children.OfType<IAbstractBadgeDefinition>() ?? Enumerable.Empty<IAbstractBadgeDefinition>();

            // Factory results that are not badge view models are dropped.
            var badges = badgeDefinitions
                .Select(badgeDefinition => _widgetViewModelFactory.CreateWidgetViewModel(badgeDefinition, OwnerForm))
                .OfType<IBadgeViewModel>()
                .NotNull()
                .ToArray();

            // With no badges, no BadgesViewModel is created, so the headline gets no empty badge
            // widget.
            if (!badges.Any())
            {
                return false;
            }

            badgesViewModel = new BadgesViewModel(badges);
            badgesViewModel.Initialize(new BaseWidgetDefinition(), OwnerForm);
            return true;
        }

        /// <summary>
        /// Each read of this property creates a new command instance.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand => new AsyncCommand<OpenRadialMenuParameter>(OpenRadialMenuAsync);

        private async Task OpenRadialMenuAsync(OpenRadialMenuParameter openRadialMenuParameter)
        {
            // Does nothing when the owner form, its context, a primary data-object item or its
            // data object is missing.
            if (OwnerForm?.Context != null
                && OwnerForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItem)
                && contextItem.DataObject != null)
            {
                var image = CrossImage.FromResource("command_new");
                var radialMenuDataSource = new RadialMenuCoreDataObjectSource(contextItem);
                await _radialMenuViewModelFactory.ShowForDataSourceAsync(_windowManager, OwnerForm, this, radialMenuDataSource, image, openRadialMenuParameter);
            }
        }

        /// <summary>
        /// The layouter is unloaded before the base unload runs.
        /// </summary>
        public override void OnUnload()
        {
            _layouter.OnUnload();
            base.OnUnload();
        }

        /// <summary>
        /// Collects the headline's parts. Title and Subtitle are also placed in Children, so they
        /// are both listed and referenced separately. Add ignores null.
        /// </summary>
        private class HeadlineChildren
        {
            public List<WidgetViewModel> Children { get; } = new List<WidgetViewModel>();

            public WidgetViewModel Title { get; private set; }

            public WidgetViewModel Subtitle { get; private set; }

            public void Add(WidgetViewModel widgetViewModel)
            {
                if (widgetViewModel != null)
                {
                    Children.Add(widgetViewModel);
                }
            }

            public void AddTitle(WidgetViewModel widgetViewModel)
            {
                Add(widgetViewModel);
                Title = widgetViewModel;
            }

            public void AddSubtitle(WidgetViewModel widgetViewModel)
            {
                Add(widgetViewModel);
                Subtitle = widgetViewModel;
            }
        }
    }
}
