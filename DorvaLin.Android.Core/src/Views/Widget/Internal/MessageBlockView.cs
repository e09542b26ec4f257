/*
 * Shows a message block with a title, a message and an optional icon, kept in step with a
 * MessageBlockViewModel. Each constructor inflates the block's layout into the view and caches its
 * child views. SetBindings must run after that, because it binds those cached children. The title
 * and the spacer below it both take their visibility from the Title text, and the icon and its
 * spacer both follow IconVisible.
 */
using System;
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(MessageBlockViewModel))]
    public class MessageBlockView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private TextView _titleView;
        private TextView _messageView;
        private ImageView _iconView;
        private View _iconTextSpacer;
        private View _titleMessageSpacer;

        /// <summary>
        /// Each constructor passes MessageBlockLayoutStyleAttribute to the base as the default
        /// style attribute.
        /// </summary>
        public MessageBlockView(Context context)
            : base(context, null, Resource.Attribute.MessageBlockLayoutStyleAttribute)
        {
            Init();
        }

        public MessageBlockView(Context context, IAttributeSet attrs)
            : base(context, attrs, Resource.Attribute.MessageBlockLayoutStyleAttribute)
        {
            Init();
        }

        /// <summary>
        /// The base receives MessageBlockLayoutStyleAttribute here as well, just as in the other
        /// constructors.
        /// </summary>
        public MessageBlockView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, Resource.Attribute.MessageBlockLayoutStyleAttribute)
        {
            Init();
        }

        /// <summary>
        /// The layout is inflated with this view as its root, so the children become part of this
        /// layout. Any id the layout lacks leaves its field null.
        /// </summary>
        private void Init()
        {
            Inflate(Context, Resource.Layout.Widget_MessageBlock, this);

            _titleView = FindViewById<TextView>(Resource.Id.Title);
            _messageView = FindViewById<TextView>(Resource.Id.Message);
            _iconView = FindViewById<ImageView>(Resource.Id.Icon);
            _iconTextSpacer = FindViewById(Resource.Id.IconTextSpacer);
            _titleMessageSpacer = FindViewById(Resource.Id.TitleMessageSpacer);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding context has to be set before CreateBindingSet, because the set binds
            // against it, with the view model as its data source.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<MessageBlockView, MessageBlockViewModel>();
            // BackgroundColor is targeted by name and goes through the "AndroidColor" converter.
            // No mode is given, so the binding uses its default mode.
            set.Bind(this).For("BackgroundColor").To(vm => vm.BackgroundColor).WithConversion("AndroidColor");
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(_titleView).For(view => view.Text).To(x => x.Title).OneWay();
            // The title's visibility comes from the Title string itself through
            // "VisibilityString". The spacer below uses the same converter so that both hide
            // together.
            set.Bind(_titleView).For(view => view.Visibility).To(x => x.Title).WithConversion("VisibilityString");
            set.Bind(_titleMessageSpacer).For(view => view.Visibility).To(x => x.Title).WithConversion("VisibilityString");
            set.Bind(_messageView).For(view => view.Text).To(x => x.Message).OneWay();
            // The icon is set by drawable name through the "DrawableName" target property.
            set.Bind(_iconView).For("DrawableName").To(x => x.Icon).OneWay();
            set.Bind(_iconView).For(view => view.Visibility).To(x => x.IconVisible).WithConversion("Visibility").OneWay();
            set.Bind(_iconTextSpacer).For(view => view.Visibility).To(x => x.IconVisible).WithConversion("Visibility").OneWay();
            // None of the bindings declared above take effect until Apply runs.
            set.Apply();
        }
    }
}
