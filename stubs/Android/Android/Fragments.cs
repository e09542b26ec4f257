// Stand-in for the Android host API: dialog fragments (android.app and AndroidX fragment managers with their
// transactions, DialogFragment, AppCompatDialogFragment, the AppCompat AlertDialog) and the dialog interfaces. A
// committed transaction runs on the main looper, as on Android: an added dialog fragment is created (OnCreate,
// OnCreateDialog, OnActivityCreated), started (OnStart, its dialog shown) and resumed; dismissing it takes it down.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    [Register("android/content/DialogInterface", "", "Android.Content.IDialogInterfaceInvoker")]
    public interface IDialogInterface : IJavaObject
    {
        void Dismiss();

        void Cancel();
    }

    [Register("android/content/DialogInterface$OnShowListener", "", "Android.Content.IDialogInterfaceOnShowListenerInvoker")]
    public interface IDialogInterfaceOnShowListener : IJavaObject
    {
        void OnShow(IDialogInterface dialog);
    }

    public class DialogKeyEventArgs : View.KeyEventArgs
    {
        public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) : base(handled, keyCode, e)
        {
        }
    }
}

namespace Android.App
{
    public partial class Dialog : IDialogInterface
    {
        Window _window;
        IDialogInterfaceOnShowListener _onShowListener;

        public Window Window => _window ?? (_window = new Window(Context));

        public bool IsShowing => _showing;

        public bool CanceledOnTouchOutside { get; private set; }

        public event EventHandler<DialogKeyEventArgs> KeyPress;

        /// <summary>
        /// Only records the flag; Android's Dialog also makes a dialog cancelable again when this
        /// turns cancel on.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
            CanceledOnTouchOutside = cancel;
        }

        /// <summary>
        /// The listener is told only when a dialog fragment shows the dialog, and right after Show;
        /// Android tells it for any shown dialog, from a posted message.
        /// </summary>
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener)
        {
            _onShowListener = listener;
        }

        // Called when the shown dialog appears.
        internal void NotifyShown()
        {
            _onShowListener?.OnShow(this);
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        // A key pressed while the dialog shows: its KeyPress handlers first; an unhandled back key cancels a cancelable dialog.
        public bool DispatchKeyEvent(KeyEvent e)
        {
            var args = new DialogKeyEventArgs(false, e.KeyCode, e);
            KeyPress?.Invoke(this, args);
            if (!args.Handled && e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up && _cancelable)
            {
                Cancel();
                return true;
            }
            return args.Handled;
        }
    }

    [Register("android/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public Resources Resources => Activity.Resources;

        public string Tag { get; internal set; }

        public bool IsAdded { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        /// <summary>
        /// Saved state is always null and OnSaveInstanceState is never called here, so a fragment
        /// gets no state back as it would after Android recreates it.
        /// </summary>
        internal virtual void Attach()
        {
            OnCreate(null);
            OnActivityCreated(null);
            OnStart();
            OnResume();
        }

        internal virtual void Detach()
        {
            OnPause();
            OnStop();
            OnDestroyView();
            OnDestroy();
            IsAdded = false;
        }
    }

    [Register("android/app/DialogFragment", DoNotGenerateAcw = true)]
    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;

        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>
        /// Removes the fragment at once, not through a committed transaction as Android's
        /// DialogFragment does.
        /// </summary>
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (IsAdded)
            {
                Activity.FragmentManager.Remove(this);
            }
        }

        /// <summary>
        /// Before the add has run, Dialog is null and this does nothing, while Android's dismiss
        /// still removes the fragment.
        /// </summary>
        public void Dismiss() => Dialog?.Dismiss();

        public void DismissAllowingStateLoss() => Dismiss();

        internal override void Attach()
        {
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (sender, e) => OnDismiss(Dialog);
            OnActivityCreated(null);
            OnStart();
            DialogFragmentSupport.Show(Dialog);
            OnResume();
        }
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    // The fragments of an activity: a transaction adds or removes them on the main looper.
    [Register("android/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity _activity;
        readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        public IList<Fragment> Fragments => _fragments.AsReadOnly();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => _fragments.Find(f => f.Tag == tag);

        internal void Add(Fragment fragment, string tag)
        {
            if (fragment.IsAdded)
            {
                throw new Java.Lang.IllegalStateException("Fragment already added");
            }
            fragment.Activity = _activity;
            fragment.Tag = tag;
            fragment.IsAdded = true;
            _fragments.Add(fragment);
            fragment.Attach();
        }

        internal void Remove(Fragment fragment)
        {
            if (_fragments.Remove(fragment))
            {
                fragment.Detach();
            }
        }
    }

    [Register("android/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.Add(fragment, tag));
            return this;
        }

        /// <summary>
        /// Removing a dialog fragment leaves its dialog shown here, since nothing dismisses it on
        /// Detach; Android dismisses the dialog when the fragment's view is destroyed.
        /// </summary>
        public FragmentTransaction Remove(Fragment fragment)
        {
            _operations.Add(() => _manager.Remove(fragment));
            return this;
        }

        /// <summary>
        /// Each call posts the operations again and returns 0; Android throws on a second commit
        /// and, with no back stack entry, returns a negative number.
        /// </summary>
        public int Commit()
        {
            new Handler(Looper.MainLooper).Post(() => _operations.ForEach(operation => operation()));
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
    }

    public partial class Activity
    {
        FragmentManager _fragmentManager;

        public FragmentManager FragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));
    }

    // Shows a fragment's dialog and tells its show listener.
    static class DialogFragmentSupport
    {
        internal static void Show(Dialog dialog)
        {
            dialog.Show();
            dialog.NotifyShown();
        }
    }
}

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Android.App.Fragment
    {
    }

    [Register("androidx/fragment/app/DialogFragment", DoNotGenerateAcw = true)]
    public class DialogFragment : Android.App.DialogFragment
    {
        public int Theme { get; private set; }

        /// <summary>
        /// The style argument is ignored; Android uses it to choose how the dialog is framed.
        /// </summary>
        public void SetStyle(int style, int theme)
        {
            Theme = theme;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            if (IsAdded)
            {
                ((FragmentActivity)Activity).SupportFragmentManager.Remove(this);
            }
        }
    }

    [Register("androidx/fragment/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        readonly Android.App.FragmentManager _manager;

        internal FragmentManager(Android.App.Activity activity)
        {
            _manager = new Android.App.FragmentManager(activity);
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(_manager.BeginTransaction());

        public Android.App.Fragment FindFragmentByTag(string tag) => _manager.FindFragmentByTag(tag);

        internal void Remove(Android.App.Fragment fragment) => _manager.Remove(fragment);
    }

    [Register("androidx/fragment/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Android.App.FragmentTransaction _transaction;

        internal FragmentTransaction(Android.App.FragmentTransaction transaction)
        {
            _transaction = transaction;
        }

        public FragmentTransaction Add(Android.App.Fragment fragment, string tag)
        {
            _transaction.Add(fragment, tag);
            return this;
        }

        public int Commit() => _transaction.Commit();

        public int CommitAllowingStateLoss() => _transaction.CommitAllowingStateLoss();
    }

    public partial class FragmentActivity
    {
        FragmentManager _supportFragmentManager;

        public FragmentManager SupportFragmentManager => _supportFragmentManager ?? (_supportFragmentManager = new FragmentManager(this));
    }
}

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatDialogFragment", DoNotGenerateAcw = true)]
    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
    }

    [Register("androidx/appcompat/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context)
            : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context)
                : base(context)
            {
            }

            public Builder(Context context, int themeResId)
                : base(context, themeResId)
            {
            }

            protected override Android.App.AlertDialog NewDialog(Context context) => new AlertDialog(context);
        }
    }
}
