/*
 * Hosts a popup behind a non-cancelable dialog fragment whose own dialog window is sized to zero,
 * and asks the popup view to show its content dialog once this dialog is shown. Show adds the
 * fragment by tag, and dismissing it drops the popup reference.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace DorvaLin.Android.Core.Views.Layout
{
    public class PopupBackgroundView : DialogFragment, IDialogInterfaceOnShowListener
    {
        private readonly Context _context;
        private PopupView _popupContentView;

        public const string FragmentTag = "POPUPBACKGROUNDVIEW";

        /// <summary>
        /// Used when the system recreates the fragment; there is then no stored context or popup,
        /// so the dialog uses the Activity and OnShow does nothing.
        /// </summary>
        public PopupBackgroundView()
        {
        }

        public PopupBackgroundView(Context context, PopupView popupContentView)
        {
            _context = context;
            _popupContentView = popupContentView;
        }

        public void Show()
        {
            var fragmentTransaction = ((Activity)_context).FragmentManager.BeginTransaction();
            fragmentTransaction.Add(this, FragmentTag);
            // Allows the commit even after the activity has saved its state, at the cost of the
            // fragment not being restored with that state.
            fragmentTransaction.CommitAllowingStateLoss();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(_context ?? Activity);
            builder.SetCancelable(false);

            var dlg = builder.Create();
            dlg.SetCanceledOnTouchOutside(false);
            dlg.SetOnShowListener(this);

            return dlg;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Zero size keeps this dialog's own window from showing anything; the popup's content
            // dialog is what the user sees.
            Dialog?.Window.SetLayout(0, 0);
        }

        public void OnShow(IDialogInterface dialog)
        {
            _popupContentView?.ShowContentDialog();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            _popupContentView = null;
            base.OnDismiss(dialog);
        }
    }
}
