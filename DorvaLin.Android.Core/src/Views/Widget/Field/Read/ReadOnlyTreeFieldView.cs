/*
 * Shows a tree field's value in read mode by handing the whole view model to a renderable view, so
 * ReadOnlyTreeFieldRenderer draws the value instead of a bound text. The base field view supplies
 * the presenter layout and calls the binding hooks.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
	[WidgetViewFor(typeof(ReadOnlyTreeFieldViewModel), FormState.Read, FormStyle.Default)]
	public class ReadOnlyTreeFieldView : BaseFieldReadView<ReadOnlyTreeFieldViewModel>
	{
		private readonly BindableRenderableView _valueView;

		protected override int ValuePresenterLayoutId
		{
			get { return Resource.Layout.Widget_Field_Read_Presenter_Renderable; }
		}

		protected override FieldValueColoring ValueColoring
		{
			get { return FieldValueColoring.None; }
		}

		public ReadOnlyTreeFieldView(Context context) : base(context)
		{
			// The lookup runs in the constructor and the next line uses its result at once, so the
			// presenter layout must already be in place when the base constructor returns.
			_valueView = FindViewById<BindableRenderableView>(Resource.Id.fieldWidgetValue);
			_valueView.Renderer = new ReadOnlyTreeFieldRenderer();
		}

		protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, ReadOnlyTreeFieldViewModel> set)
		{
			set.Bind(_valueView)
				.For(view => view.DataContext)
				.To(vm => vm)
				.OneWay();
		}

		/// <summary>
		/// No accessibility bindings are added for the value.
		/// </summary>
		protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldReadView, ReadOnlyTreeFieldViewModel> set)
		{
		}
	}
}
