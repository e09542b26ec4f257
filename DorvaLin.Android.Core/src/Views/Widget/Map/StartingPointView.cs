/*
 * Shows a starting-point form with an address field and a country field, bound to
 * StartingPointViewModel. Each constructor calls Initialize, which inflates the layout into this
 * vertical linear layout and finds both editors. SetBindings then binds each editor's caption,
 * value, label and a has-value flag. The address is edited in place through a two-way binding. The
 * country is shown one way, with its action buttons and a click command handed to the editor.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;


namespace DorvaLin.Android.Core.Views.Widget.Map
{
	[WidgetViewForAttribute(typeof(StartingPointViewModel))]
	public class StartingPointView: BindingOwnerLinearLayout, IBindingOwnerWidgetView
	{
		private FieldValueAndLabelContainer CityEditor { get; set; }
		private FieldValueAndLabelContainer CountryEditor { get; set; }
		
		public StartingPointView (Context context) : base(context)
		{
			Initialize();
		}

		public StartingPointView (Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public StartingPointView (Context context, IAttributeSet attrs, int defStyleAttr) :  base(context, attrs, defStyleAttr)
		{
			Initialize();
		}

		private void Initialize()
		{
			View.Inflate(this.Context, Resource.Layout.Widget_MapStartingPointDialog, this);
			// The view fills the parent's width and takes only the height its two editors need.
			this.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
			this.Orientation = Orientation.Vertical;
			
			// The "city" editor is bound to the Address property.
			this.CityEditor = FindViewById<FieldValueAndLabelContainer>(Resource.Id.ValueLabelContainerAddress);
			this.CountryEditor = FindViewById<FieldValueAndLabelContainer>(Resource.Id.ValueLabelContainerCountry);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			this.BindingContext = new MvxAndroidBindingContext(this.Context, this,  viewModel);
			
			var bindingSet = this.CreateBindingSet<StartingPointView, StartingPointViewModel>();
			//city
			bindingSet.Bind(this.CityEditor).For(v => v.Caption).To(vm => vm.AddressCaption).OneWay();
			// HasValue comes from the Address string through the StringToBool converter.
			bindingSet.Bind(this.CityEditor).For(v => v.HasValue)
				.To(vm => vm.Address)
				.WithConversion("StringToBool")
				.OneWay();
			// This two-way binding writes text typed into ValueView back to Address, and the label
			// below shows the same value one way.
			bindingSet.Bind(this.CityEditor.ValueView).For(v => v.Text)
				.To(vm => vm.Address)
				.TwoWay();
			bindingSet.Bind(this.CityEditor.ValueLabelView).For(v => v.Text)
				.To(vm => vm.Address)
				.OneWay();
			//country
			bindingSet.Bind(this.CountryEditor).For(v => v.Caption).To(vm => vm.CountryCaption).OneWay();
			bindingSet.Bind(this.CountryEditor).For(v => v.HasValue)
				.To(vm => vm.Country)
				.WithConversion("StringToBool")
				.OneWay();
			// The country text is one-way only, so typing into it never changes Country.
			bindingSet.Bind(this.CountryEditor.ValueView).For(v => v.Text).To(vm => vm.Country).OneWay();
			bindingSet.Bind(this.CountryEditor.ValueLabelView).For(v => v.Text)
				.To(vm => vm.Country)
				.OneWay();
			// The country editor's action buttons come from CountryActionButtons.
			bindingSet.Bind(this.CountryEditor).For(v => v.ActionButtons)
				.To(vm => vm.CountryActionButtons)
				.OneWay();
				
			// A tap on the country editor runs SelectCountryCommand.
			bindingSet.Bind(this.CountryEditor).For(v => v.ClickCommand)
				.To(vm => vm.SelectCountryCommand)
				.OneWay();
				
			bindingSet.Apply();
		}
	}
}
