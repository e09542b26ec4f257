/*
 * Wraps a custom search edit box inflated from a layout and exposes it through the cross-platform
 * search box interface. The term, placeholder hint and search-icon visibility read and write the
 * inner views directly. User edits to the text raise SearchTermChanged, and a search request from
 * the inner box runs ExecuteSearchCommand with the current term. Both handlers are hooked up only
 * while the control is attached to a window.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.Controls.Search;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Android.Core.Views.Controls.Search
{
    public class SearchBoxControl : LinearLayout, ICrossSearchBoxControl
    {
        readonly SearchEditText _searchEditText;
        /// <summary>
        /// Set only while SearchTerm is being assigned in code, so OnTextChanged can tell
        /// programmatic changes apart from typing.
        /// </summary>
        bool _searchTermChanging;

        #region ICrossControl

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region ICrossSearchBoxControl

        public ICommand<string> ExecuteSearchCommand { get; set; }

        public event EventHandler SearchTermChanged;

        public string SearchTerm
        {
            get { return _searchEditText.EditText.Text; }
            set { SetSearchTerm(value); }
        }

        void SetSearchTerm(string value)
        {
            // The finally block clears the flag even if the assignment throws; otherwise every
            // later user edit would be swallowed.
            try
            {
                _searchTermChanging = true;

                _searchEditText.EditText.Text = value;
            }
            finally
            {
                _searchTermChanging = false;
            }
        }

        public string Placeholder
        {
            get { return _searchEditText.EditText.Hint; }
            set { _searchEditText.EditText.Hint = value; }
        }

        public bool SearchIconVisible
        {
            get { return _searchEditText.StartSearchButton.Visibility == ViewStates.Visible; }
            set { _searchEditText.StartSearchButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region Constructors

        public SearchBoxControl(Context context) : base(context)
        {
            Inflate(Context, Resource.Layout.Control_SearchBox, this);
            _searchEditText = FindViewById<SearchEditText>(Resource.Id.SearchBoxControlEditText);
        }

        #endregion

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            _searchEditText.ShouldSearch += OnShouldSearch;
            _searchEditText.EditText.TextChanged += OnTextChanged;
        }

        /// <summary>
        /// Unhooks in reverse order of OnAttachedToWindow, so a detached control stops reacting to
        /// its inner views and does not collect duplicate handlers when it is re-attached.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            _searchEditText.EditText.TextChanged -= OnTextChanged;
            _searchEditText.ShouldSearch -= OnShouldSearch;

            base.OnDetachedFromWindow();
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires for every text change except those made through SearchTerm; for example,
            // assigning SearchTerm = "abc" updates the box without raising SearchTermChanged.
            if (_searchTermChanging)
            {
                return;
            }

            SearchTermChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnShouldSearch(object sender, EventArgs e)
        {
            // Does nothing if no command has been assigned; the command receives the text as it
            // stands when the search is requested.
            ExecuteSearchCommand?.Execute(SearchTerm);
        }
    }
}
