/*
 * Tag viewer contract: tags arranged as a list of groups, commands for tapping and removing a tag,
 * and a flag limiting how many tags are shown.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public interface ITagViewerViewModel : IBaseViewModel
    {
        IReadOnlyList<IReadOnlyList<TagViewModel>> TagGroups { get; }
        ICommand<TagViewModel> OnTagTappedCommand { get; }
        ICommand<TagViewModel> OnTagRemovedCommand { get; }

        bool LimitDisplayedTags { get; }
    }
}
