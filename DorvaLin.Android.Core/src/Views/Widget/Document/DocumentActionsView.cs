/*
 * Lays out the buttons of a document action list with a warning sublabel but, unlike the group
 * view, with no icon, title or description. The constructor inflates the layout and looks up both
 * the container and the sublabel, so the DocumentActions setter can run as soon as the view
 * exists. SetBindings wires the view model's Actions collection to DocumentActions. That setter
 * subscribes to collection changes and rebuilds the child buttons through CreateChildView each
 * time.
 */
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Java.Lang;
using System.Collections.Specialized;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Document
{
    public class DocumentActionsView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private DocumentActions _documentActions;
        private readonly LayoutableContainerView _layoutableContainerView;
        private readonly SublabelView _sublabelView;

        public DocumentActions DocumentActions
        {
            get { return _documentActions; }
            set
            {
                if (_documentActions != null)
                {
                    _documentActions.CollectionChanged -= OnDocumentActionsChanged;
                }
                // The old collection is unsubscribed first so its changes no longer rebuild this
                // view. The new value is then dereferenced, so it must not be null.
                _documentActions = value;
                _layoutableContainerView.Layouter = _documentActions.Layouter;
                _documentActions.CollectionChanged += OnDocumentActionsChanged;
                _layoutableContainerView.CreateAndSetChildren(_documentActions, CreateChildView);
            }
        }

        public DocumentActionsView(Context context) : base(context)
        {
            Inflate(context, Resource.Layout.Widget_Document_DocumentActions, this);
            _layoutableContainerView = FindViewById<LayoutableContainerView>(Resource.Id.DocumentActionsContainer);
            _sublabelView = FindViewById<SublabelView>(Resource.Id.DocumentActionsSublabel);

            _sublabelView.SetTextColor(Colors.DocumentCurrentOwnerTextColor);
            _sublabelView.SetIcon("sublabel_warning_icon");
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            // The binding set is typed for the group view model, so this view reads Actions and
            // the sublabel properties from the same model as the group view.
            var bindingSet = this.CreateBindingSet<DocumentActionsView, DocumentActionGroupViewModel>();
            bindingSet.Bind(this).For(v => v.DocumentActions).To(vm => vm.Actions);
            bindingSet.Bind(_sublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility");
            bindingSet.Bind(_sublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();

            bindingSet.Apply();
        }

        private void OnDocumentActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _layoutableContainerView.CreateAndSetChildren(_documentActions, CreateChildView);
        }

        private View CreateChildView(IBaseViewModel viewModel)
        {
            var actionViewModel = viewModel as DocumentActionViewModel;
            // The button is inflated without a parent, and the container decides where it goes.
            var documentActionView = (DocumentActionView) Inflate(Context, Resource.Layout.Widget_Document_Action_Button, null);
            documentActionView.SetBindings(actionViewModel);

            return documentActionView;
        }

        /// <summary>
        /// Detaching the handler drops the collection's reference to this view through the event
        /// delegate.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _documentActions != null)
            {
                _documentActions.CollectionChanged -= OnDocumentActionsChanged;
            }

            base.Dispose(disposing);
        }
    }
}
