/*
 * Grid view that works with a BindableAdapter and turns item taps and long presses into commands.
 * ItemsSource and ItemTemplateId forward to the current adapter, so an adapter must be set before
 * they are used. Swapping adapters carries the old source and template over to the new one. Click
 * handlers are hooked in the constructor, removed on detach and hooked again on attach.
 * ExecuteCommandOnItem looks the tapped item up through the adapter and runs the command only when
 * it accepts that item.
 */
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Attributes;


namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindableGridView : GridView
    {
        public BindableGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetupItemClickListeners();
        }


        public BindableGridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SetupItemClickListeners();
        }


        public new BindableAdapter Adapter
        {
            // Returns null when the base adapter isn't a BindableAdapter.
            get { return base.Adapter as BindableAdapter; }
            set
            {
                var oldAdapter = Adapter;
                if (oldAdapter == value)
                {
                    return;
                }

                // Carries the source and template over, so swapping adapters keeps the grid's
                // content.
                if (oldAdapter != null && value != null)
                {
                    value.ItemsSource = oldAdapter.ItemsSource;
                    value.ItemTemplateId = oldAdapter.ItemTemplateId;
                }

                base.Adapter = (IListAdapter)value;
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            // Reads 0 when the adapter has no template set.
            get { return Adapter.ItemTemplateId ?? 0; }
            set { Adapter.ItemTemplateId = value; }
        }

        /// <summary>
        /// Hides the base event name; bound commands receive the tapped item, not its position.
        /// </summary>
        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }

        protected void SetupItemClickListeners()
        {
            base.ItemClick += OnItemClick;
            base.ItemLongClick += OnItemLongClick;
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs args)
        {
            ExecuteCommandOnItem(ItemClick, args.Position);
        }

        private void OnItemLongClick(object sender, ItemLongClickEventArgs args)
        {
            ExecuteCommandOnItem(ItemLongClick, args.Position);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Removes the handlers first, so the ones added by the constructor aren't added twice.
            base.ItemClick -= OnItemClick;
            base.ItemLongClick -= OnItemLongClick;
            SetupItemClickListeners();
        }

        /// <summary>
        /// Handlers are removed on detach and added again on attach, so a grid reattached
        /// after detach still runs its commands.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.ItemClick -= OnItemClick;
            base.ItemLongClick -= OnItemLongClick;
            base.OnDetachedFromWindow();
        }

        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            // Skips a missing command, a null item, or an item the command refuses.
            if (command == null)
            {
                return;
            }

            var item = Adapter.GetRawItem(position);
            if (item == null)
            {
                return;
            }

            if (!command.CanExecute(item))
            {
                return;
            }

            command.Execute(item);
        }
    }
}
