using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Widget.Header
{
    /// <summary>
    /// The header content for embedded header pattern.
    /// </summary>
    public class CustomHeaderContent : IHeaderContent
    {
        private string _title;

        /// <summary>The title text.</summary>
        public string Title
        {
            get => _title;
            set
            {
                // Every assignment raises ContentChanged, even when the new value equals the old
                // one.
                _title = value;
                OnTitleChanged();
            }
        }

        /// <summary>
        /// A right icon for the title.
        /// </summary>
        public string TitleRightIcon { get; set; }

        /// <summary>
        /// Indicates whether a top right icon is visible.
        /// </summary>
        public bool TitleRightIconVisible => !string.IsNullOrEmpty(TitleRightIcon);

        /// <summary>
        /// a tap command for the title.
        /// </summary>
        public ICommand TitleTapCommand { get; set; }

        public IEnumerable<ICommandItem> OverflowItems { get; set; }

        /// <summary>
        /// A null title becomes an empty string and null overflow items become an empty sequence,
        /// so readers never see null from the constructor.
        /// </summary>
        public CustomHeaderContent(string title = null, IEnumerable<ICommandItem> overflowItems = null)
        {
            // Set through the property, so ContentChanged fires here too, but no handler can be
            // attached yet.
            Title = title ?? string.Empty;
            OverflowItems = overflowItems ?? Enumerable.Empty<ICommandItem>();
        }

        private void OnTitleChanged()
        {
            ContentChanged?.Invoke(this, new ContentChangedEventArgs(HeaderContentItem.Title));
        }

        /// <summary>
        /// Raised with HeaderContentItem.Title; no other member of this class raises it.
        /// </summary>
        public event ContentChangedEventHandler ContentChanged;
    }
}
