/*
 * Creates signature pad controls by inflating the pad layout through the current AppActivity's
 * layout inflater and then calling Initialize, which looks up the child views. The control is
 * returned detached from any parent.
 */
using Android.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad;

namespace DorvaLin.Android.Core.Features.Documents.Signing.SignaturePad
{
    public class CrossSignaturePadControlFactory : ICrossSignaturePadControlFactory
    {
        public ICrossSignaturePadControl CreateSignatureControl()
        {
            var signaturePadControl = Inflate<SignaturePadControl>(Resource.Layout.Control_SignaturePad);
            signaturePadControl.Initialize();

            return signaturePadControl;
        }

        private T Inflate<T>(int layout) where T : View
        {
            // With a null root the view is not attached to any parent. The `as` cast yields null
            // if the layout's root view is not a T.
            return AppActivity.Instance.LayoutInflater.Inflate(layout, null) as T;
        }
    }
}
