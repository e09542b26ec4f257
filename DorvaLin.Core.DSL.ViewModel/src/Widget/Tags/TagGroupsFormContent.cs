/*
 * Shows a set of tags as sorted groups in a form with a title and a right-hand close button.
 * TagGroupsFormContent builds a TagGroupsViewModel from the tags once, in its constructor, and
 * hands it to a TagsRenderer as the form's root widget. The form reference arrives later through
 * OnFormCreated and is used only to dismiss the form. Tapping a tag forwards it to the
 * caller-supplied details action; removal and display limits are switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Widget;
using Strings = DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public class TagGroupsFormContent : ICustomFormContent
    {
        private readonly string _caption;
        private readonly TagGroupsViewModel _tagsViewModel;
        private ICustomForm _customForm;

        public TagGroupsFormContent(string caption, IEnumerable<TagViewModel> allTags, Action<TagViewModel> showTagDetailsAction)
        {
            _caption = caption;
            _tagsViewModel = new TagGroupsViewModel(allTags, showTagDetailsAction);
        }

        public void Configure(ICustomFormConfigurator configurator)
        {
            configurator.WithTitle(_caption).WithStyle(FormStyle.Default).WithToolbarButton(Alignment.RIGHT, new AsyncCommand(CloseAsync), Strings.DialogClose, true)
                .WithRootWidget(() => configurator.AddRenderableWidget(() => new TagsRenderer(Dimensions.TagGroupPopupContentPadding), _tagsViewModel));
        }

        public void OnFormCreated(ICustomForm customForm)
        {
            // Kept so the toolbar's close command can dismiss this form; until this runs
            // CloseAsync does nothing.
            _customForm = customForm;
        }

        public void OnFormUnloading()
        {
        }

        private async Task CloseAsync()
        {
            if (_customForm != null)
            {
                await _customForm.DismissAsync();
            }
        }

        public class TagGroupsViewModel : WidgetViewModel, ITagViewerViewModel
        {
            private readonly Action<TagViewModel> _showTagDetailsAction;

            public IReadOnlyList<IReadOnlyList<TagViewModel>> TagGroups { get; }

            /// <summary>
            /// A new command is created on every read, each routing taps to ShowTagDetails.
            /// </summary>
            public ICommand<TagViewModel> OnTagTappedCommand => new SimpleCommand<TagViewModel>(ShowTagDetails);

            /// <summary>
            /// Null here offers no tag removal in this viewer.
            /// </summary>
            public ICommand<TagViewModel> OnTagRemovedCommand => null;

            public bool LimitDisplayedTags => false;

            public TagGroupsViewModel(IEnumerable<TagViewModel> allTags, Action<TagViewModel> showTagDetailsAction)
            {
                _showTagDetailsAction = showTagDetailsAction;
                // The lazy sequence is materialized once, so the grouping and sorting run only at
                // construction.
                TagGroups = GetSortedTagGroups(allTags).ToArray();
            }

            private void ShowTagDetails(TagViewModel tagViewModel)
            {
                // Without a details action, taps are ignored.
                _showTagDetailsAction?.Invoke(tagViewModel);
            }

            private IEnumerable<IReadOnlyList<TagViewModel>> GetSortedTagGroups(IEnumerable<TagViewModel> allTags)
            {
                // A null tag collection yields no groups.
                if (allTags != null)
                {
                    // Show internal tags first, then groups, then RFIDs, then other tags
                    foreach (var tagGroup in allTags.GroupBy(tag => tag.Type).OrderBy(tag =>
                    {
                        switch (tag.Key)
                        {
                            case CoreTagType.ThirdParty:
                                return 1;
                            case CoreTagType.User:
                                return 2;
                            case CoreTagType.Aia:
                                return 3;
                            default:
                                // Every other type shares this rank, and because LINQ's OrderBy is
                                // stable those groups keep the order in which GroupBy first met
                                // their types.
                                return 4;
                        }
                    }))
                    {
                        if (tagGroup.Key == CoreTagType.Aia)
                        {
                            // Aia tags are split into one group per Source, compared
                            // case-insensitively and ordered by source; e.g. sources "Gate",
                            // "gate" and "Dock" give two groups, Dock then Gate.
                            foreach (var lastScannedGroup in tagGroup.GroupBy(tag => tag.Source, StringComparer.CurrentCultureIgnoreCase).OrderBy(tag => tag.Key, StringComparer.CurrentCultureIgnoreCase))
                            {
                                yield return lastScannedGroup.OrderBy(tag => tag.Title, StringComparer.CurrentCultureIgnoreCase).ToArray();
                            }
                        }
                        else
                        {
                            yield return tagGroup.OrderBy(tag => tag.Title, StringComparer.CurrentCultureIgnoreCase).ToArray();
                        }
                    }
                }
            }
        }
    }
}
