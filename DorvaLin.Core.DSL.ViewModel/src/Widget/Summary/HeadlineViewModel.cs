/*
 * Supplies the headline's title, subtitle and visible badges, and decides whether the headline is
 * visible. Initialize registers the visibility condition, and SetChildren stores the child
 * widgets. Each ApplyContext rebuilds the title and subtitle field view models from the
 * definition, listens to their values, collects the badge children and then re-evaluates
 * visibility. Title and SubTitle are read live from the fields, and changes in fields or badges
 * are passed on as property changes. OnUnload releases the fields, listeners, badge handlers and
 * children.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Condition;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class HeadlineViewModel : WidgetViewModel<IHeadlineDefinition>, IHeadlineViewModel
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        /// <summary>
        /// Set in Initialize and cleared in OnUnload; the null-conditional calls make re-evaluation
        /// do nothing outside that span.
        /// </summary>
        private IConditionToken _visibilityConditionToken;

        private WidgetViewModel _titleFieldViewModel;
        private IDisposable _titleFieldListener;
        /// <summary>
        /// Reads the field's current value on each Title access; while it is null, Title is an
        /// empty string.
        /// </summary>
        private Func<string> _titleProvider;

        private WidgetViewModel _subTitleFieldViewModel;
        private IDisposable _subTitleFieldListener;
        private Func<string> _subTitleProvider;

        /// <summary>
        /// Starts as an empty array so badge setup works without SetChildren; OnUnload sets it to
        /// null, which SetupBadgesAsync checks.
        /// </summary>
        private IReadOnlyList<WidgetViewModel> _children = Array.Empty<WidgetViewModel>();

        /// <summary>
        /// Holds every subscribed badge, hidden ones included; the Badges property filters by
        /// visibility.
        /// </summary>
        private readonly List<IBadgeViewModel> _badges = new List<IBadgeViewModel>();

        public HeadlineViewModel(
            IWidgetViewModelFactory widgetViewModelFactory)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public override void Initialize()
        {
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible);
        }

        /// <summary>
        /// Visibility is re-evaluated after a title or subtitle changes and after ApplyContext.
        /// Badge visibility changes raise Badges and also re-evaluate the token.
        /// </summary>
        private bool IsVisible()
        {
            // Badges applies the visibility filter, so hidden badges do not keep the headline
            // visible.
            return !string.IsNullOrEmpty(Title)
                   || !string.IsNullOrEmpty(SubTitle)
                   || Badges.Any();
        }

        public void SetChildren(IReadOnlyList<WidgetViewModel> childWidgetViewModels)
        {
            // The list is only stored; its badges are taken from it at the next ApplyContext.
            _children = childWidgetViewModels;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Both titles and badges are set up before visibility is re-evaluated once for the new
            // context.
            await SetupTitlesAsync(context); 
            await SetupBadgesAsync(context);

            _visibilityConditionToken?.Reevaluate();
        }

        #region Titles

        /// <summary>
        /// Computed on every read, not cached, so it always reflects the field's current value.
        /// </summary>
        public string Title => _titleProvider?.Invoke() ?? string.Empty;
        public string SubTitle => _subTitleProvider?.Invoke() ?? string.Empty;

        private async Task SetupTitlesAsync(IContext context)
        {
            // Fields are recreated on every ApplyContext. Earlier field view models and listeners
            // are unloaded first.
            UnloadTitles();
            // A missing definition or factory result gives a null field, for which AttachToField
            // returns an empty-string provider and no listener.
            _titleFieldViewModel = await CreateHeadlineFieldAsync(context, Definition.Title);
            (_titleProvider, _titleFieldListener) = AttachToField(_titleFieldViewModel, () =>
            {
                OnPropertyChanged(nameof(Title));
                _visibilityConditionToken?.Reevaluate();
            });

            _subTitleFieldViewModel = await CreateHeadlineFieldAsync(context, Definition.SubTitle);
            (_subTitleProvider, _subTitleFieldListener) = AttachToField(_subTitleFieldViewModel, () =>
            {
                OnPropertyChanged(nameof(SubTitle));
                _visibilityConditionToken?.Reevaluate();
            });
        }

        private async Task<WidgetViewModel> CreateHeadlineFieldAsync(IContext context, IAbstractFieldDefinition fieldDefinition)
        {
            if (fieldDefinition == null)
            {
                return null;
            }

            var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(
                fieldDefinition,
                OwnerForm,
                context);

            if (widgetViewModel == null)
            {
                return null;
            }
            
            // The context is applied before the field is returned, so its value can be read as
            // soon as the provider is attached.
            await widgetViewModel.ApplyContext(context);

            return widgetViewModel;
        }

        private (Func<string>, IDisposable) AttachToField(WidgetViewModel widgetViewModel, Action changeAction)
        {
            // IFieldViewModel is checked first, so a field matching both interfaces uses
            // StringValue. A null field falls to the default case.
            switch (widgetViewModel)
            {
                case IFieldViewModel fieldViewModel:
                    return (
                        () => fieldViewModel.StringValue,
                        PropertyListener.Create(
                            fieldViewModel,
                            viewModel => viewModel.StringValue,
                            changeAction));

                case IScriptedFieldViewModel scriptedFieldViewModel:
                    return (
                        () => scriptedFieldViewModel.Value,
                        PropertyListener.Create(
                            scriptedFieldViewModel,
                            viewModel => viewModel.Value,
                            changeAction));

                default:
                    return (
                        () => string.Empty,
                        null);
            }
        }

        private void UnloadTitles()
        {
            if (_titleFieldViewModel != null)
            {
                // Each part is checked for null, so this can run before the first setup and
                // repeatedly without harm.
                _titleFieldViewModel.OnUnload();
                _titleFieldViewModel = null;
            }

            if (_titleFieldListener != null)
            {
                _titleFieldListener.Dispose();
                _titleFieldListener = null;
            }

            if (_subTitleFieldViewModel != null)
            {
                _subTitleFieldViewModel.OnUnload();
                _subTitleFieldViewModel = null;
            }

            if (_subTitleFieldListener != null)
            {
                _subTitleFieldListener.Dispose();
                _subTitleFieldListener = null;
            }

            // Clearing the providers makes Title and SubTitle read as empty until the fields are
            // set up again.
            _titleProvider = null;
            _subTitleProvider = null;
        }

        #endregion

        #region Badges

        /// <summary>
        /// The filter runs on each enumeration, so it reflects each badge's current Visibility.
        /// </summary>
        public IEnumerable<IBadgeViewModel> Badges => _badges.Where(badge => badge.Visibility);

        private async Task SetupBadgesAsync(IContext context)
        {
            UnloadBadges();

            // After OnUnload the children are null, and no badges are collected.
            if (_children == null)
            {
                return;
            }

            // Non-badge children are ignored. Earlier badges are unsubscribed and cleared first,
            // so repeated ApplyContext calls do not duplicate entries and handlers.
            var badges = _children.OfType<IBadgeViewModel>();
            foreach (var badgeViewModel in badges)
            {
                // Each badge's context is applied before it is subscribed to and listed.
                await badgeViewModel.ApplyContext(context);
                badgeViewModel.VisibilityChanged += OnBadgeVisibilityChanged;
                badgeViewModel.Changed += OnBadgeChanged;

                _badges.Add(badgeViewModel);
            }

            // A Badges change is raised here only when at least one badge is visible.
            if (Badges.Any())
            {
                UpdateBadges();
            }
        }


        private void OnBadgeVisibilityChanged(object sender, VisibilityChangedArgs eventArgs)
        {
            // A visibility change can decide whether the headline shows at all, so the condition
            // is re-evaluated as well as raising Badges.
            UpdateBadges();
            _visibilityConditionToken?.Reevaluate();
        }

        private void OnBadgeChanged(object sender, EventArgs eventArgs)
        {
            // Other badge changes only raise Badges, which makes the bound renderer rebuild its
            // badge list.
            UpdateBadges();
        }

        private void UpdateBadges()
        {
            OnPropertyChanged(nameof(Badges));
        }

        private void UnloadBadges()
        {
            foreach (var badge in _badges)
            {
                badge.VisibilityChanged -= OnBadgeVisibilityChanged;
                badge.Changed -= OnBadgeChanged;
            }

            _badges.Clear();
        }

        #endregion

        public override void OnUnload()
        {
            // Cleared first, so events arriving during teardown skip re-evaluation.
            _visibilityConditionToken = null;

            UnloadTitles();
            UnloadBadges();

            if (_children != null)
            {
                // All children are unloaded here, badge and non-badge alike.
                foreach (var child in _children)
                {
                    child.OnUnload();
                }
            }
            _children = null;

            base.OnUnload();
        }
    }
}
