using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Model for a simple tag in <see cref="TagSelectorViewModel"/>.
    /// </summary>
    public class TagSelectorItemViewModel : BaseViewModel
    {
        /// <summary>
        /// The tag to display.
        /// </summary>
        public string Tag { get; }

        /// <summary>
        /// The text to display for new tags.
        /// </summary>
        public TranslationProperty NewTagText => (TranslationProperty)(IsNewTag ? Strings.NewTagPostfix : string.Empty);

        /// <summary>
        /// The index of this model in the <see cref="TagSelectorViewModel"/>.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Flag to determine if the <see cref="Tag"/> is a new one and not contained in the source.
        /// </summary>
        public bool IsNewTag { get; }

        /// <summary>
        /// Initializes.
        /// </summary>
        /// <param name="tag">The tag to display.</param>
        /// <param name="index">The index of this model in the <see cref="TagSelectorViewModel"/>.</param>
        /// <param name="isNewTag">Whether the <paramref name="tag"/> is a new one and not contained in the source.</param>
        public TagSelectorItemViewModel(string tag, int index, bool isNewTag = false)
        {
            // Index is stored as given, and no check ties it to the item's actual position in the
            // selector.
            Tag = tag;
            Index = index;
            IsNewTag = isNewTag;
        }
    }
}
