/*
 * Holds one tag choice for a selector, plus a suffix shown only when the choice is a new tag.
 */
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public class TagSelectorItemViewModel : BaseViewModel
    {
        private readonly string _newTagSuffix;

        public string Tag { get; }
        /// <summary>
        /// Yields the suffix for a new tag and an empty string otherwise.
        /// </summary>
        public string NewTagText => IsNewTag ? _newTagSuffix : string.Empty;
        public bool IsNewTag { get; }

        public TagSelectorItemViewModel(string tag, string newTagSuffix, bool isNewTag = false)
        {
            _newTagSuffix = newTagSuffix;
            Tag = tag;
            IsNewTag = isNewTag;            
        }
    }
}
