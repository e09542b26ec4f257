/*
 * A list row view that keeps one binding context for its whole life, so a recycled row is rebound
 * by changing only its DataContext. Measuring and drawing are skipped until that data context is
 * set. Because the row is reusable, detaching it from the window does not unload it, and its
 * bindings and renderer stay in place for reattach.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public class RenderableListItemView : RenderableView, IBindingOwnerView, IReusableRenderableView
    {
        #region Variables

        private readonly IMvxBindingContext _bindingContext = new MvxBindingContext();

        #endregion

        public RenderableListItemView(Context context) : base(context)
        {
        }

        #region IMvxBindingContextOwner

        public IMvxBindingContext BindingContext
        {
            get { return _bindingContext; }
            // Assignments are ignored, so the row keeps the context its bindings were created on.
            set { }
        }

        #endregion

        // NOTE: Only works for views that use one static binding context
        public object DataContext
        {
            get { return ((IMvxDataConsumer) BindingContext).DataContext; }
            // Setting null here, as the view holder does on detach, makes the row measure 0×0 and
            // skip drawing until a new data context arrives.
            set { ((IMvxDataConsumer)BindingContext).DataContext = value; }
        }

        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        #region View Lifecycle

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The view hasn't been bound yet.
            if (((IMvxDataConsumer)BindingContext)?.DataContext == null)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (((IMvxDataConsumer)BindingContext)?.DataContext != null)
                base.OnDraw(canvas);
        }

        /// <summary>
        /// Reached through Dispose, since RenderableView skips unloading reusable views on detach;
        /// bindings are cleared before base drops the renderer and canvas.
        /// </summary>
        protected override void OnUnload()
        {
            // NOTE: We recycle this view and try to avoid invoking OnUnload
            BindingContext?.ClearAllBindings();
            base.OnUnload();
        }

        #endregion
    }
}
