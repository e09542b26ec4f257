/*
 * Shows a bound string in a TextView with its <b>…</b> parts in bold. Escaped newlines become line
 * breaks, the tags are stripped to give the visible text, and the tag positions are then replayed
 * on a tagged copy to place bold spans. A null value shows as empty text.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class TextViewFormattedTextTargetBinding : MvxAndroidTargetBinding 
	{
		public TextViewFormattedTextTargetBinding(object view) : base(view)
		{
		}

        public override Type TargetType => typeof (string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
		{
			((TextView)target).SetText(FormatString((string)value ?? string.Empty), TextView.BufferType.Spannable);
		}

        private SpannableString FormatString(string originalString)
        {
            var replaced = UnescapeNewLines(originalString);
            // The spannable holds the text without tags. ProcessBTags works on the tagged copy and
            // removes the tags one by one, so its indices match this text.
            var ssb = new SpannableString(RemoveTag(replaced, "b"));
            ProcessBTags(replaced, ssb);
            return ssb;
        }

        private static void ProcessBTags(string calculationString, SpannableString ssb)
        {
            var index = -1;
            var position = 0;
            do
            {
                // Example: "a<b>bc</b>d" finds the open tag at 1 and drops it, giving "abc</b>d".
                // The close tag is then found at 3 and dropped, so bold covers 1 to 3, which is
                // "bc". The next search from 3 finds nothing and ends the loop.
                index = calculationString.IndexOf("<b>", position, StringComparison.Ordinal);
                if (index > -1)
                {
                    calculationString = calculationString.Remove(index, 3);
                    position = calculationString.IndexOf("</b>", index, StringComparison.Ordinal);
                    calculationString = calculationString.Remove(position, 4);
                    var styleSpan = new StyleSpan(Typeface.DefaultBold.Style);
                    ssb.SetSpan(styleSpan, index, position, SpanTypes.ExclusiveExclusive);
                }
            } while (index > -1);
        }

        private static string UnescapeNewLines(string originalString)
        {
            return originalString.Replace("\\n", "\n");
        }

        private static string RemoveTag(string originalString, string tagName)
        {
            var openTag = "<" + tagName + ">";
            var closeTag = "</" + tagName + ">";
            // Removes every open and close tag of that name, wherever it appears.
            return originalString.Replace(openTag, "").Replace(closeTag, "");
        }
    }
}
