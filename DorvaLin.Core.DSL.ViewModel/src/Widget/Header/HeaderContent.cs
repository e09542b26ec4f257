/*
 * Serves as the base for header content. Title properties are lazily bound to the header's first
 * TitleViewModel child through a property chain. ContentChanged is raised for title and overflow
 * changes, and subclasses supply the overflow items. The binding starts on the first read of Title
 * and is disposed on unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public abstract class HeaderContent : BaseViewModel, IHeaderContent
    {
        private TitleViewModel _titleViewModel;

        /// <summary>
        /// Returned until the title is bound or set.
        /// </summary>
        private string _title = string.Empty;

        protected readonly HeaderViewModel HeaderViewModel;

        private IDisposable _titlePropertyChain;

        public string Title
        {
            get
            {
                // The first read binds to the title view model. If the header has no
                // TitleViewModel child, the field stays null, so every later read searches again.
                if (_titleViewModel == null)
                {
                    InitializeTitle();
                }
                return _title;
            }
            // Every set raises ContentChanged for the title, even when the value has not changed.
            set { _title = value; OnTitleChanged(); }
        }
        public string TitleRightIcon { get; set; }

        public bool TitleRightIconVisible { get; set; }

        public ICommand TitleTapCommand { get; set; }

        protected HeaderContent(HeaderViewModel headerViewModel)
        {
            HeaderViewModel = headerViewModel;
        }

        private void InitializeTitle()
        {
            _titleViewModel = HeaderViewModel.Children.OfType<TitleViewModel>().FirstOrDefault();
            RegisterToTitleChanges();
        }

        private void RegisterToTitleChanges()
        {
            // Any earlier chain is disposed first, so only one binding is active at a time.
            _titlePropertyChain?.Dispose();

            if (_titleViewModel == null)
            {
                return;
            }

            // Ties Title, TitleRightIcon, TitleRightIconVisible and TitleTapCommand to the title
            // view model's Caption, RightIcon, RightIconVisible and TapCommand. Both the direction
            // and the initial update are RightToLeft.
            _titlePropertyChain = PropertyChain.Create(PropertyChainDirection.RightToLeft,
                PropertyChainInitialUpdate.RightToLeft, () =>
                    //This PropertyChain will be updated on every Property Change. This does not seem efficient, but is logically correct.
                    Title == _titleViewModel.Caption
                    && TitleRightIcon == _titleViewModel.RightIcon
                    && TitleRightIconVisible == _titleViewModel.RightIconVisible
                    && TitleTapCommand == _titleViewModel.TapCommand);
        }

        private void UnregisterFromTitleChanges()
        {
            _titlePropertyChain?.Dispose();
        }

        public void OnTitleChanged()
        {
            ContentChanged?.Invoke(this, new ContentChangedEventArgs(HeaderContentItem.Title));
        }

        public void OnOverflowItemVisibilitiesChanged()
        {
            ContentChanged?.Invoke(this, new ContentChangedEventArgs(HeaderContentItem.OverflowItems));
        }

        public override void OnUnload()
        {
            base.OnUnload();
            // The title binding is disposed after the base unload.
            UnregisterFromTitleChanges();
        }

        /// <summary>
        /// Recomputed by the subclass on every access; nothing is cached.
        /// </summary>
        public IEnumerable<ICommandItem> OverflowItems => GetOverflowItems();

        protected abstract IEnumerable<ICommandItem> GetOverflowItems();

        public event ContentChangedEventHandler ContentChanged;
    }
}
