using System;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public abstract class GenericPageableMassDataContextItemBase : MassDataContextItem, IMassDataContextItemWithPaging
	{
		private bool _pageLoadingInProgress;
		private bool _hasMorePages;

		private int _pageSize = 10;

		/// <summary>
		/// Current page index, default at first page and starts at 1 not in code based manner
		/// </summary>
		protected int CurrentPageIndex { get; private set; } = 1;

		/// <summary>
		/// Gets or sets how many entries per page is to be loaded
		/// </summary>
		public int PageSize
		{
			get
			{
				return _pageSize;
			}
			set
			{
				if (_pageSize == value)
				{
					return;
				}

				_pageSize = value;

				CurrentPageIndex = 1;

				// Shrinking the page size trims the list to one page so it matches the reset page
				// index; growing it keeps what is loaded.
				if (MassData != null && MassData.Objects.Count() > _pageSize)
				{
					ReplaceMassData(new CoreMassData(MassData.Objects.Take(_pageSize)));
				}
			}
		}

		protected GenericPageableMassDataContextItemBase(IProgressTracker progressTracker = null) : base(progressTracker)
		{
		}

		protected sealed override Task LoadMassDataAsync()
		{
			return LoadPagedMassDataAsync(CurrentPageIndex, PageSize);
		}

		protected abstract Task LoadPagedMassDataAsync(int pageIndex, int entriesPerPage);

		/// <summary>
		/// Triggers the loading of the next data page
		/// </summary>
		public async Task LoadNextPageAsync()
		{
			// A last page shorter than PageSize means nothing more to fetch, so no further page is
			// requested.
			if (!Loaded || !_hasMorePages || _pageLoadingInProgress || MassData == null || MassData.Objects.Count() < PageSize)
			{
				return;
			}


			try
			{
				UpdatePageLoadingState(true);

				//Increment it immediately
				CurrentPageIndex++;

				await LoadAsync();
			}
			catch
			{
				CurrentPageIndex--;
				throw;
			}
			finally
			{
				// Runs even when the load throws, so the in-progress flag never stays set and
				// blocks later pages.
				UpdatePageLoadingState(false);
			}
		}

		protected override Task ReloadMassDataAsync()
		{
			// Fetches every page seen so far as one page, e.g. index 3 with size 10 loads 30
			// entries starting at page 1.
			return LoadPagedMassDataAsync(1, CurrentPageIndex * PageSize);
		}

		private void UpdatePageLoadingState(bool loading)
		{
			_pageLoadingInProgress = loading;
			PageLoadingStateChanged?.Invoke(this, loading);
		}

		public event EventHandler<bool> PageLoadingStateChanged;

		protected void UpdatePagedMassData(int pageIndex, ICoreMassData coreMassData)
		{
			//If we have loaded exactly the page size, we assume there is potetnially another page
			_hasMorePages = coreMassData.Objects.Count() >= PageSize;

			// Page one, or no list yet, replaces the contents; any later page is appended.
			if (MassData == null || CurrentPageIndex == 1 || pageIndex == 1 /* In case we reload the first page, we want the proper behaviour to replace the mass data */)
			{
				ReplaceMassData(coreMassData);
			}
			else
			{
				AppendMassData(coreMassData);
			}
		}

		public override void Reset()
		{
			// Set before the base reset so any reload it triggers starts from the first page.
			CurrentPageIndex = 1;

			base.Reset();
		}
	}
}
