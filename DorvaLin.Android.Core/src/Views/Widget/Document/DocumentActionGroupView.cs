/*
 * Shows a titled group of document actions with an optional icon, description and warning
 * sublabel, and keeps one child button per action in a container. The constructor inflates the
 * layout and styles the sublabel. SetBindings then finds the remaining child views, including the
 * container, and binds the view model's properties to them. Binding Actions to DocumentActions
 * subscribes to that collection, so any later change rebuilds the children through
 * CreateChildView. SetBindings must run before DocumentActions is set, because the container field
 * is only assigned there.
 */
using System.Collections.Specialized;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Document
{
    public sealed class DocumentActionGroupView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private DocumentActions _documentActions;
        private LayoutableContainerView _layoutableContainerView;
        private readonly SublabelView _sublabelView;

        /// <summary>
        /// Moves the subscription from the old collection to the new one and gives the container
        /// the new collection's layouter. It then builds the children at once, so the view matches
        /// the current items. The new value is dereferenced, so it must not be null.
        /// </summary>
        public DocumentActions DocumentActions
        {
            get { return _documentActions; }
            set
            {
                if (_documentActions != null)
                {
                    _documentActions.CollectionChanged -= OnDocumentActionsChanged;
                }
                _documentActions = value;
                _layoutableContainerView.Layouter = _documentActions.Layouter;
                _documentActions.CollectionChanged += OnDocumentActionsChanged;
                _layoutableContainerView.CreateAndSetChildren(_documentActions, CreateChildView);
            }
        }

        public DocumentActionGroupView(Context context) : base(context, null, Resource.Attribute.ActionGroupLayoutAttribute)
        {
            Inflate(Context, Resource.Layout.Widget_Document_DocumentActionGroup, this);

            _sublabelView = FindViewById<SublabelView>(Resource.Id.SublabelView);
            _sublabelView.SetTextColor(Colors.DocumentCurrentOwnerTextColor);
            _sublabelView.SetIcon("sublabel_warning_icon");
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var iconImageView = FindViewById<ImageView>(Resource.Id.DocumentActionGroupIcon);
            var titleTextView = FindViewById<TextView>(Resource.Id.DocumentActionGroupTitle);
            var descriptionTextView = FindViewById<TextView>(Resource.Id.DocumentActionGroupDescription);
            // The container is looked up here rather than in the constructor, and the
            // DocumentActions setter depends on this assignment, which happens before the Actions
            // binding below is applied.
            _layoutableContainerView = FindViewById<LayoutableContainerView>(Resource.Id.DocumentActionViewContainer);

            var bindingSet = this.CreateBindingSet<DocumentActionGroupView, DocumentActionGroupViewModel>();
            bindingSet.Bind(titleTextView).For(t => t.Text).To(vm => vm.Title).OneWay();
            bindingSet.Bind(descriptionTextView).For(t => t.Text).To(vm => vm.Description).OneWay();

            bindingSet.Bind(iconImageView).For("CrossImage").To(vm => vm.Icon).OneWay();
            bindingSet.Bind(iconImageView).For(v => v.Visibility).To(vm => vm.IsIconVisible).WithConversion("Visibility");

            bindingSet.Bind(this).For(v => v.DocumentActions).To(vm => vm.Actions);
            bindingSet.Bind(_sublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility");
            bindingSet.Bind(_sublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// Every kind of change (add, remove, reset) rebuilds the children from the whole
        /// collection, and the event arguments are not read.
        /// </summary>
        private void OnDocumentActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _layoutableContainerView.CreateAndSetChildren(_documentActions, CreateChildView);
        }

        /// <summary>
        /// Inflates one action button with no parent and binds it to its action. The layout root
        /// must be a DocumentActionView for the cast to succeed, and a view model of any other type
        /// reaches SetBindings as null.
        /// </summary>
        private View CreateChildView(IBaseViewModel viewModel)
        {
            var actionViewModel = viewModel as DocumentActionViewModel;
            var documentActionView = (DocumentActionView) Inflate(Context, Resource.Layout.Widget_Document_Action_Button, null);
            documentActionView.SetBindings(actionViewModel);

            return documentActionView;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_documentActions != null)
                {
                    _documentActions.CollectionChanged -= OnDocumentActionsChanged;
                }

            }

            base.Dispose(disposing);
        }
    }
}
