/*
 * Shows a business card in its edit state and binds it to a view model. The constructor inflates
 * the layout and keeps the picture view, the picture area and the transparent bar. SetBindings
 * then builds a binding context over the given view model and wires the title, caption, company
 * name, image, picture-area click and whole-view visibility. SetBindings needs the constructor's
 * fields in place, and its view model must be a BusinessCardViewModel, since the binding set is
 * typed against that class.
 */
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Android.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard;

namespace DorvaLin.Android.Core.Views.Widget.BusinessCard
{
	/// <summary>
	/// Registers this view for BusinessCardViewModel only when the form is in the Edit state.
	/// </summary>
	[WidgetViewFor(typeof(BusinessCardViewModel), FormState.Edit)]
	public class BusinessCardEditView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
	{
		private readonly global::Android.Views.View _pictureView;
		private readonly RelativeLayout _pictureRelativeLayout;
		private readonly TextView _transparentBarTextView;

		public BusinessCardEditView(global::Android.Content.Context context) : base(context)
		{
			// Passing this as the root attaches the inflated children to this layout, so the
			// FindViewById calls below can find them.
			Inflate(Context, Resource.Layout.Widget_BusinessCard_Edit, this);

			_pictureView = FindViewById<global::Android.Views.View>(Resource.Id.businessCardPicture);
			_pictureRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.businessCardPictureLayout);
			_transparentBarTextView = FindViewById<TextView>(Resource.Id.transparentBar);
		}

		protected override void Dispose(bool disposing)
		{
			// Only managed disposal releases the picture view; base disposal runs afterwards in
			// either case.
			if (disposing)
				_pictureView?.Dispose();
			base.Dispose(disposing);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// The context must be assigned before CreateBindingSet, because the binding set is
			// created on this view and its context.
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var titleLabel = FindViewById<TextView>(Resource.Id.businessCardPrefix);
			var CaptionLabel = FindViewById<TextView>(Resource.Id.businessCardTitle);
			// Same id as _pictureView, looked up again as an ImageView so the CrossImage binding
			// can target it.
			var contactImageView = FindViewById<ImageView>(Resource.Id.businessCardPicture);
			var CompanyNameLabel = FindViewById<TextView>(Resource.Id.businessCardSubtitle);

			var bindingSet = this.CreateBindingSet<BusinessCardEditView, BusinessCardViewModel>();

			//MainText
			bindingSet.Bind(titleLabel)
					.For(view => view.Text)
					.To(vm => vm.Title)
					.OneWay();
			// The converter works from the Title string to decide whether the label is shown.
			bindingSet.Bind(titleLabel)
					  .For(view => view.Visibility)
					  .To(vm => vm.Title)
					  .WithConversion("VisibilityString")
					  .OneWay();

			// ContentDescription carries the accessibility id plus a per-field suffix so each
			// label gets a distinct identifier.
			bindingSet.Bind(titleLabel)
					  .For(ctx => ctx.ContentDescription)
					  .To(vm => vm.AccessibilityId)
					  .WithConversion("StringSuffix", "_title")
					  .OneWay();

			//Description 
			bindingSet.Bind(CaptionLabel)
					.For(view => view.Text)
					.To(vm => vm.Caption)
					.OneWay();

			bindingSet.Bind(CaptionLabel)
					  .For(ctx => ctx.ContentDescription)
					  .To(vm => vm.AccessibilityId)
					  .WithConversion("StringSuffix", "_caption")
					  .OneWay();

			//BottomText
			bindingSet.Bind(CompanyNameLabel)
					.For(view => view.Text)
				   .To(vm => vm.CompanyName)
				   .OneWay();

			bindingSet.Bind(CompanyNameLabel)
					  .For(view => view.Visibility)
				   .To(vm => vm.CompanyName)
				   .WithConversion("VisibilityString");

			bindingSet.Bind(CompanyNameLabel)
					  .For(ctx => ctx.ContentDescription)
					  .To(vm => vm.AccessibilityId)
					  .WithConversion("StringSuffix", "_company")
					  .OneWay();

			//Image
			bindingSet.Bind(contactImageView)
							   .For("CrossImage")
							   .To(vm => vm.AddressImage)
							   .OneWay();

			// Tapping anywhere in the picture area, not only the image, runs the command that
			// changes the contact photo.
			bindingSet.Bind(_pictureRelativeLayout)
					  .For("Click")
					  .To(vm => vm.ChangeContactImageCommand);

			//Visibility
			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			// OneTime reads the label once at bind time; later changes to ChangeContactImageText
			// are not shown.
			bindingSet.Bind(_transparentBarTextView)
					  .For(view => view.Text)
					  .To(vm => vm.ChangeContactImageText)
					  .OneTime();

			// None of the bindings declared above is attached until Apply runs, so it must stay
			// last.
			bindingSet.Apply();
		}
	}
}
