/*
 * A TextView whose text can be set in XML by a string key, which is looked up in the shared
 * Strings resources for the current UI culture. Only the two constructors that receive an
 * attribute set perform the lookup; the others leave the text untouched.
 */
using System;
using System.Globalization;
using System.Resources;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Core.Base.Resource.Strings;
using Strings = DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.LocalizedTextView")]
    public class LocalizedTextView : TextView
    {
        #region Constructors

        protected LocalizedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
        }

        public LocalizedTextView(Context context) : base(context) {
        }

        public LocalizedTextView(Context context, IAttributeSet attributes) : base(context, attributes) {
            ProcessAttributes(context, attributes);
        }

        public LocalizedTextView(Context context, IAttributeSet attributes, int defStyle) : base(context, attributes, defStyle) {
            ProcessAttributes(context, attributes);
        }

        #endregion

        #region Private members
        
        private void ProcessAttributes(Context context, IAttributeSet attributes) {
            using(var a = context.ObtainStyledAttributes(attributes, Resource.Styleable.Localization)) {
                var n = a.IndexCount;
                for (var i = 0; i < n; i++) {
                    var attr = a.GetIndex(i);

                    // Only the TextResourceId attribute counts, and the loop stops at the first
                    // match.
                    if (attr != Resource.Styleable.Localization_TextResourceId)
                        continue;

                    var resourceIdString = a.GetString(attr);
                    // ResourceManager.GetString returns null for an unknown key, leaving the view
                    // without text.
                    Text = _resourceManager.GetString(resourceIdString, CultureInfo.CurrentUICulture);
                    break;
                }
                a.Recycle();                
            }
        }
        #endregion

        #region Private objects

        /// <summary>
        /// Static, so every instance shares one resource manager.
        /// </summary>
        private static ResourceManager _resourceManager = new ResourceManager(typeof(Strings));

        #endregion

    }
}
