/*
 * Hosts one control built by a factory from SingleControlContainerViewModel: each time the bound
 * factory changes, the old child is dropped and the factory's result is added to fill the frame.
 * ContainerView is an abstract linear layout base that only forwards its constructor.
 */
using System;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.View;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Interop;
using DorvaLin.Core.DSL.Model.Form;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace DorvaLin.Android.Core.Views.Widget.Layout
{
	public abstract class ContainerView : BindingOwnerLinearLayout
	{
		protected ContainerView(Context context) : base(context)
		{
		}
	}

	[WidgetViewFor(typeof(SingleControlContainerViewModel), FormState.Read, FormStyle.Default)]
	public class SingleControlContainerView : FrameLayout, IBindingOwnerWidgetView, IScrollableWidgetView
	{
		public IMvxBindingContext BindingContext { get; set; }

		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

		public Func<ICrossControl> ControlFactory
		{
			// Always reads as null; the property exists so the one-way binding can push each new
			// factory into UpdateControl.
			get { return null; }
			set { UpdateControl(value); }
		}

		public SingleControlContainerView(Context context) : base(context)
		{
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			this.BindingContext = new MvxBindingContext(viewModel);
			var set = this.CreateBindingSet<SingleControlContainerView, SingleControlContainerViewModel>();
			set.Bind(this)
				.For(view => view.ControlFactory)
				.To(vm => vm.ControlFactory)
				.OneWay();
			set.Apply();
		}

		private void UpdateControl(Func<ICrossControl> controlFactory)
		{
			this.RemoveAllViewsInLayout();
			// A null factory, or a result that is not an Android view, leaves the container empty.
			var control = controlFactory?.Invoke();
			var controlAsView = control as View;
			if (controlAsView != null)
			{
				this.AddViewInLayout(controlAsView, -1, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent), true);
			}
			// The in-layout remove and add calls skip the usual layout request, so one is made
			// here once the child is swapped.
			this.RequestLayout();
		}
	}
}
