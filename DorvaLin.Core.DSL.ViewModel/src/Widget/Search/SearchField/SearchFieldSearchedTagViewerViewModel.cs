/*
 * Holds the tags of the current search for a tag viewer as one group. The list is replaced in
 * place and a TagGroups change is raised. Removal requests are passed to the callback given at
 * construction.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField
{
	public class SearchFieldSearchedTagViewerViewModel : BaseViewModel, ITagViewerViewModel
	{
		private readonly Action<TagViewModel> _tagRemovedAction;
		private readonly List<TagViewModel> _tags = new List<TagViewModel>();


		#region Properties

		public IReadOnlyList<IReadOnlyList<TagViewModel>> TagGroups { get; }

		public ICommand<TagViewModel> OnTagTappedCommand => null;

		/// <summary>
		/// A new command is created on each read.
		/// </summary>
		public ICommand<TagViewModel> OnTagRemovedCommand => new SimpleCommand<TagViewModel>(RemoveTag);

		public bool LimitDisplayedTags => false;

		#endregion

		public SearchFieldSearchedTagViewerViewModel(Action<TagViewModel> tagRemovedAction)
		{
			_tagRemovedAction = tagRemovedAction;

			// The only group is the _tags list itself, so SetSearchedTags changes what TagGroups
			// exposes without replacing it.
			TagGroups = new[] { _tags };
		}

		public void SetSearchedTags(IEnumerable<TagViewModel> tagViewModels)
		{
			_tags.Clear();
			_tags.AddRange(tagViewModels);

			RaiseTagGroupsChanged();
		}


		private void RemoveTag(TagViewModel tag)
		{
			// The tag is not removed from _tags here; the list only changes through
			// SetSearchedTags.
			_tagRemovedAction.Invoke(tag);
		}


		private void RaiseTagGroupsChanged()
		{
			OnPropertyChanged(nameof(TagGroups));
		}
	}
}
