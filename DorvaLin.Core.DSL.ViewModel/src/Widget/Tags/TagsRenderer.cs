/*
 * Draws groups of tag chips. A bound view model supplies TagGroups together with the tap command,
 * the remove command and the height-limit setting. Each assignment to TagGroups rebuilds the chip
 * groups and requests a new size. Every inner list becomes one chip group, and each tag's fill,
 * border and a trailing flag are chosen from its type and whether it is a smart tag.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Rendering.Renderers;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Data.Tagging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public class TagsRenderer : ChipsRenderer, IBindableRenderer
    {
        private IReadOnlyList<IReadOnlyList<TagViewModel>> _tags;

        public override Color BackgroundColor => Colors.TagsBackground;

        protected override Color ChipHoverOverlayColor => Colors.TagHoverOverlay;

        protected override double ChipHeight => Dimensions.TagHeight;

        protected override double ChipIconSize => Dimensions.TagIconSize;

        protected override double ChipHorizontalPadding => Dimensions.TagHorizontalPadding;

        protected override double ChipSpacing => Dimensions.TagSpacing;

        protected override double ChipGroupSpacing => Dimensions.TagGroupSpacing;

        protected override double ChipRemoveButtonWidth => Dimensions.TagRemoveButtonWidth;

        protected override double ChipRemoveButtonIconSize => Dimensions.TagRemoveButtonIconSize;

        public IReadOnlyList<IReadOnlyList<TagViewModel>> TagGroups
        {
            get => _tags;
            set
            {
                // Rebuilding before InvalidateSize lets the next measure see the new chips; a null
                // value just clears them.
                _tags = value;
                UpdateTags();
                InvalidateSize();
            }
        }

        public TagsRenderer()
        {
        }

        /// <summary>
        /// Applies one padding value to all four sides.
        /// </summary>
        public TagsRenderer(double padding)
            : this(padding, padding, padding, padding)
        {
        }

        public TagsRenderer(double paddingLeft, double paddingTop, double paddingRight, double paddingBottom)
            : this()
        {
            PaddingLeft = paddingLeft;
            PaddingTop = paddingTop;
            PaddingRight = paddingRight;
            PaddingBottom = paddingBottom;
        }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            // Binds the renderer's groups, its chip tap and remove commands, and its
            // content-height limit to the matching view model members.
            var bindingSet = bindingFactory.CreateBindingSet<TagsRenderer, ITagViewerViewModel>();
            bindingSet.Bind(renderer => renderer.TagGroups, viewModel => viewModel.TagGroups);
            bindingSet.Bind(renderer => renderer.ChipTappedCommand, viewModel => viewModel.OnTagTappedCommand);
            bindingSet.Bind(renderer => renderer.ChipRemovedCommand, viewModel => viewModel.OnTagRemovedCommand);
            bindingSet.Bind(renderer => renderer.ContentHeightLimited, viewModel => viewModel.LimitDisplayedTags);
            bindingSet.Apply();
        }

        private void UpdateTags()
        {
            // Old chip groups are cleared first. A null list, no groups, or only empty groups then
            // leaves zero chip groups rather than empty ones.
            ResetChipGroups();
            if (TagGroups == null || !TagGroups.Any() || TagGroups.All(tagGroup => !tagGroup.Any()))
            {
                return;
            }

            foreach (var tagGroup in TagGroups)
            {
                var chipGroup = AppendNewChipGroup();
                foreach (var tag in tagGroup)
                {
                    // Only smart tags of the Aia, User or ThirdParty types get a typed fill and
                    // border; any other tag, smart or not, gets the attached fill with no border.
                    // The third value is true for smart Aia and ThirdParty tags and is passed as
                    // the last argument to Add.
                    var colors = tag.Type switch
                    {
                        CoreTagType.Aia when tag.IsSmartTag => (Colors.TagAiaBackground, (Color?)Colors.TagAiaBorder, true),
                        CoreTagType.User when tag.IsSmartTag => (Colors.TagUserBackground, (Color?)Colors.TagUserBorder, false),
                        CoreTagType.ThirdParty when tag.IsSmartTag => (Colors.TagThirdPartyBackground, (Color?)Colors.TagThirdPartyBorder, true),
                        _ => (Colors.TagAttachedBackground, (Color?)null, false)
                    };
                    // Text color is picked from the light and dark tag text colors against the
                    // chosen fill, with 1.5 passed as the contrast threshold.
                    var textColor = colors.Item1.SelectForegroundColorConsideringMinimumContast(Colors.TagLightTextColor, 1.5, Colors.TagDarkTextColor);
                    chipGroup.Add(tag, colors.Item1, tag.Title, textColor, colors.Item2, Dimensions.TagBorder, tag.Icon, Colors.TagIconBackground, colors.Item3);
                }
            }
        }
    }
}
