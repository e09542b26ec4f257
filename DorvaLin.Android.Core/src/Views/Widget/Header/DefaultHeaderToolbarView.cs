/*
 * Side toolbar of a default header. SetBindings builds a binding context from the widget view
 * model and binds Content one way. SetContentViews later passes each direct child that is a header
 * item view to that Content. The owning header calls SetContentViews on its first measure pass
 * with a nonzero width.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [WidgetViewFor( typeof( DefaultHeaderToolbarViewModel ), FormState.Read, DorvaLin.Core.Framework.Form.FormStyle.Default )]
    public class DefaultHeaderToolbarView
        : ToolbarView
        , IBindingOwnerWidgetView
    {
        public LayoutInflater LayoutInflater => ( (Activity)Context ).LayoutInflater;

        public IMvxBindingContext BindingContext { get; set; }

        public IDefaultHeaderToolbarContent Content { get; set; }

        public DefaultHeaderToolbarView( Context context ) : base( context )
        {
        }

        public void SetBindings( DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel )
        {
            BindingContext = new MvxBindingContext( viewModel );

            var bindingSet = this.CreateBindingSet<DefaultHeaderToolbarView, DefaultHeaderToolbarViewModel>();

            bindingSet.Bind( this ).For( view => view.Content ).To( vm => vm.Content ).OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// Content must already hold a value from the binding, because it is dereferenced for every
        /// matching child. Children that are not header item views are skipped.
        /// </summary>
        public void SetContentViews()
        {
            for ( int i = 0; i < ChildCount; i++ )
            {
                if ( GetChildAt( i ) is IDefaultHeaderItemView child )
                {
                    Content.SetItemView( child );
                }
            }
        }
    }
}
