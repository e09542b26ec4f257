/*
 * Binds the QR-code login step's child views one way to its view model. These are the title, the
 * scan button's label and command, the styled explanation and camera hint texts, and a back label
 * that acts as a button. Each view is found by resource id when bindings are set up.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.CrossApp.Core.Login.Fragments;

namespace DorvaLin.Android.Core.Login.Fragments
{
	[Register("dorvaLin.android.core.login.fragments.LoginQrCodeFragmentView")]
    public class LoginQrCodeFragmentView : LoginFragmentViewBase
    {
	    private TextView _title;
	    private Button _scanQrCodeButton;
	    private TextView _explanationLabel;
	    private TextView _cameraMessageLabel;
	    private TextView _backLabel;

	    public LoginQrCodeFragmentView(Context context, IAttributeSet attrs) : base(context, attrs)
	    {
	    }

	    public override void SetBindings(LoginFragmentViewModel viewModel)
	    {
			_title = FindViewById<TextView>(Resource.Id.title);
			_scanQrCodeButton = FindViewById<Button>(Resource.Id.scanQrCodeButton);
            _explanationLabel = FindViewById<TextView>(Resource.Id.qrCodeExplanationLabel);
            _cameraMessageLabel = FindViewById<TextView>(Resource.Id.qrCodeCameraMessageLabel);
            _backLabel = FindViewById<TextView>(Resource.Id.backLabel);

            // The context holds the base view model, but the set is typed to
            // LoginQrCodeFragmentViewModel, so the passed view model must be that type for these
            // expressions to resolve.
            BindingContext = new MvxBindingContext(viewModel);
            var bindingSet = this.CreateBindingSet<LoginQrCodeFragmentView, LoginQrCodeFragmentViewModel>();

            bindingSet.Bind(_title).For(view => view.Text).To(vm => vm.Title).OneWay();
            // Label and click are bound separately, so the button text follows the command's Label
            // while Click runs the command itself.
            bindingSet.Bind(_scanQrCodeButton).For(view => view.Text).To(vm => vm.ScanQrCodeCommand.Label).OneWay();
            bindingSet.Bind(_scanQrCodeButton).For("Click").To(vm => vm.ScanQrCodeCommand).OneWay();
            // The CrossStyledText converter turns the view-model text into formatted text for
            // TextFormatted.
            bindingSet.Bind(_explanationLabel).For(view => view.TextFormatted).To(vm => vm.ExplanationText).WithConversion("CrossStyledText").OneWay();
            bindingSet.Bind(_cameraMessageLabel).For(view => view.TextFormatted).To(vm => vm.CameraHintMessage).WithConversion("CrossStyledText").OneWay();
            bindingSet.Bind(_backLabel).For(view => view.Text).To(vm => vm.BackCommand.Label).OneWay();
            // The back label has no button type; its Click binding alone makes it act as one.
            bindingSet.Bind(_backLabel).For("Click").To(vm => vm.BackCommand).OneWay();
            bindingSet.Apply();
        }
    }
}
