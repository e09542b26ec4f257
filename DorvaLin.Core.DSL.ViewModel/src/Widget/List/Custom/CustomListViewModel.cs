using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List.Custom
{
    /// <summary>
    /// A list widget whose items the subclass builds itself: it loads them when the context is
    /// applied, publishes them on the main thread and offers one optional action icon.
    /// </summary>
    public abstract class CustomListViewModel<T, TItem> : WidgetViewModel<T>
        where T : IListBaseDefinition, ICaptionedItemDefinition
    {
        protected readonly IMainThreadDispatcher MainThreadDispatcher;
        protected readonly IDataObjectRepository DataObjectRepository;

        private ObservableCollection<TItem> _items = new ObservableCollection<TItem>();
        private IVersionTrackerToken _updateTrackerToken;

        public string Caption => Definition?.Caption;

        public virtual ObservableCollection<TItem> Items
        {
            get { return _items; }
            internal set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// The list's action icon is shown while an action command is set.
        /// </summary>
        public virtual bool HasAction => ActionCommand != null;

        public ICommand ActionCommand { get; protected set; }

        public ICrossImage ActionIcon => CrossImage.FromResource("command_new");

        protected CustomListViewModel(IMainThreadDispatcher mainThreadDispatcher, IDataObjectRepository dataObjectRepository)
        {
            MainThreadDispatcher = mainThreadDispatcher;
            DataObjectRepository = dataObjectRepository;
        }

        public override void Initialize()
        {
            base.Initialize();

            InitializeList();
            Visibility = GetVisibleState();
        }

        protected virtual void InitializeList()
        {
        }

        protected virtual bool GetVisibleState()
        {
            return true;
        }

        /// <summary>
        /// Loads the items; called each time a context is applied.
        /// </summary>
        protected abstract Task LoadAsync();

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            await LoadAsync();
        }

        /// <summary>
        /// Replaces the items on the main thread and updates the visibility.
        /// </summary>
        protected void SetItemViewModels(IEnumerable<TItem> itemViewModels)
        {
            var items = new ObservableCollection<TItem>(itemViewModels);

            MainThreadDispatcher.Invoke(() =>
            {
                Items = items;
                Visibility = GetVisibleState();
            });
        }

        /// <summary>
        /// Reloads the list when it is shown again after records of the given type were updated.
        /// </summary>
        protected void InitializeUpdateTracker(ObjectTypeName objectTypeName)
        {
            _updateTrackerToken = DataObjectRepository.ObjectTypeTracker.GetUpdateTrackerToken(objectTypeName);
        }

        public override void OnShownAgain()
        {
            base.OnShownAgain();

            if (_updateTrackerToken?.HasChanges(true) == true)
            {
                ReloadAsync().Forget();
            }
        }
    }
}
