/*
 * Turns raw dialog parameters into a title, message, icon and list of button actions for a web app
 * dialog. The style string picks the icon. A flag decides whether the buttons string is read as a
 * preset name or as a JSON array of button objects. Style, preset and id matching ignore case, and
 * both button paths fall back to a single primary OK button.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Dialog
{
    public class WebAppDialogRequest
    {
        public string Title { get; }

        public string Message { get; }

        public ICrossImage Icon { get; }

        public IReadOnlyList<WebAppDialogAction> Actions { get; }

        /// <summary>
        /// The preset iterator is materialized with ToArray, so Actions is a fixed list and is not
        /// re-enumerated on each access.
        /// </summary>
        public WebAppDialogRequest(string title, string message, string style, string buttons, bool buttonsArePreset)
        {
            this.Title = title;
            this.Message = message;
            this.Icon = CreateIcon(style);
            this.Actions = buttonsArePreset ? CreateActionsFromPresetId(buttons).ToArray() : CreateActionsFromJson(buttons);
        }

        private ICrossImage CreateIcon(string style)
        {
            // A null or unknown style, such as "info" or an empty string, reaches default and gets
            // the info icon; "warning" matches after upper-casing.
            switch(style?.ToUpperInvariant())
            {
                case "WARNING":
                    return CrossImage.FromResource("message_warn");
                case "ERROR":
                    return CrossImage.FromResource("message_error");
                default:
                    return CrossImage.FromResource("message_info");
            }
        }

        /// <summary>
        /// In every preset the last action is the only primary one; a null or unknown preset gives
        /// a single primary OK.
        /// </summary>
        private IEnumerable<WebAppDialogAction> CreateActionsFromPresetId(string presetId)
        {
            switch(presetId?.ToUpperInvariant())
            {
                case "YES_NO":
                    yield return new WebAppDialogAction("YES", Base.Resource.Strings.Strings.DialogYesButtonText, false);
                    yield return new WebAppDialogAction("NO", Base.Resource.Strings.Strings.DialogNoButtonText, true);
                    break;
                case "YES_NO_CANCEL":
                    yield return new WebAppDialogAction("YES", Base.Resource.Strings.Strings.DialogYesButtonText, false);
                    yield return new WebAppDialogAction("NO", Base.Resource.Strings.Strings.DialogNoButtonText, false);
                    yield return new WebAppDialogAction("CANCEL", Base.Resource.Strings.Strings.DialogCancel, true);
                    break;
                case "OK_CANCEL":
                    yield return new WebAppDialogAction("OK", Base.Resource.Strings.Strings.DialogOkButtonText, false);
                    yield return new WebAppDialogAction("CANCEL", Base.Resource.Strings.Strings.DialogCancel, true);
                    break;
                default:
                    yield return new WebAppDialogAction("OK", Base.Resource.Strings.Strings.DialogOkButtonText, true);
                    break;
            }
        }

        private IReadOnlyList<WebAppDialogAction> CreateActionsFromJson(string buttonsJson)
        {
            var actions = new List<WebAppDialogAction>();

            try
            {
                // OfType skips array elements that are not objects; a string that is not a JSON
                // array makes Parse throw into the catch below.
                foreach(var btn in JArray.Parse(buttonsJson).OfType<JObject>())
                {
                    var id = btn["id"]?.Value<string>();

                    // Buttons without an id are dropped entirely.
                    if(string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    var caption = btn["caption"]?.Value<string>();

                    // A missing caption falls back to the localized text for a known id, so
                    // {"id":"yes"} gets the Yes button text.
                    if(string.IsNullOrEmpty(caption))
                    {
                        caption = TryResolveCaptionFromId(id);
                    }

                    // Absent or null primary means false; nothing here limits how many buttons may
                    // be primary.
                    var primary = btn["primary"]?.Value<bool?>() ?? false;

                    actions.Add(new WebAppDialogAction(id, caption, primary));
                }
            }
            catch
            {
                // Any error discards the buttons already read, so a partly valid array yields only
                // the fallback, never a partial list.
                actions.Clear();
            }

            // Reached with no actions after "[]", an array whose buttons all lack ids, or an
            // error.
            if(!actions.Any())
            {
                actions.Add(new WebAppDialogAction("OK", Base.Resource.Strings.Strings.DialogOkButtonText, true));
            }

            return actions;
        }

        private string TryResolveCaptionFromId(string id)
        {
            switch(id.ToUpperInvariant())
            {
                case "OK":
                    return Base.Resource.Strings.Strings.DialogOkButtonText;
                case "CANCEL":
                    return Base.Resource.Strings.Strings.DialogCancel;
                case "YES":
                    return Base.Resource.Strings.Strings.DialogYesButtonText;
                case "NO":
                    return Base.Resource.Strings.Strings.DialogNoButtonText;
                default:
                    // Unknown ids serve as their own caption, so "retry" is shown as "retry".
                    return id;
            }
        }
    }
}
