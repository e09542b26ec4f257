/*
 * A TextView that parses any text assigned to it as HTML and shows the resulting styled text.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Custom
{
    public class HtmlTextView : TextView
    {
        /// <summary>
        /// Null or empty text becomes an empty string without parsing. Anything else, plain text
        /// included, goes through HTML parsing, so characters such as "&lt;" and "&amp;" are read
        /// as markup.
        /// </summary>
        public override void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            if (text != null && text.Length() > 0)
            {
                base.SetText(ConvertFromHtml(text.ToString()), type);
            }
            else
            {
                base.SetText(new Java.Lang.String(""), type);
            }
        }

        #region Constructor

        public HtmlTextView(System.IntPtr javaReference, JniHandleOwnership transfer): base(javaReference, transfer)
        {
        }

        public HtmlTextView(Context context) :
            base(context)
        {
        }

        public HtmlTextView(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
        }

        public HtmlTextView(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
        }

        public HtmlTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Below API level 24 (N), the one-argument FromHtml is used. From N on, legacy mode is
        /// passed, which separates block-level elements with blank lines as the older call did.
        /// </summary>
        private ISpanned ConvertFromHtml(string source)
        {
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.N)
            {
                // noinspection deprecation
                return Html.FromHtml(source);
            }

            return Html.FromHtml(source, FromHtmlOptions.ModeLegacy);
        }

        #endregion Constructor
    }
}
