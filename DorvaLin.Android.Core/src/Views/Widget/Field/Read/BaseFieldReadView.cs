/*
 * Abstract base over a binding-owning view group that adds only a constructor forwarding the
 * context.
 */
using Android.Content;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
	public abstract class BaseFieldReadView : BindingOwnerViewGroup
	{
		protected BaseFieldReadView(Context context) : base(context)
		{
		}
	}
}
