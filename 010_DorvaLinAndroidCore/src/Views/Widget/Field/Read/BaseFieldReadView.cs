using Android.Content;
using DorvaLin.Android.Core.Drawing.Text.Expression;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Read;
using DorvaLin.Core.Framework.Common.Value;
using DorvaLin.Core.Framework.Widget.QuestionnaireLayoutEngine;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
	/// <summary>
	/// This is the base for read-only field views; subclasses must pass a Context to the protected
	/// constructor.
	/// </summary>
	public abstract class BaseFieldReadView : BindingOwnerViewGroup
	{
		protected BaseFieldReadView(Context context) : base(context)
		{
		}
	}
}
