using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal partial class WebAppField
    {
        private abstract partial class WebAppFieldAccessorBase
        {
            /// <summary>
            /// A lone token of type T, or an array holding exactly one token of type T, gives that token.
            /// </summary>
            protected static bool TryGetSingleJToken<T>(JToken jToken, out T jSingleToken) where T : JToken
            {
                if (jToken is T token)
                {
                    jSingleToken = token;
                    return true;
                }

                if (jToken is JArray jArray && jArray.Count == 1 && jArray[0] is T arrayItem)
                {
                    jSingleToken = arrayItem;
                    return true;
                }

                jSingleToken = null;
                return false;
            }
        }
    }
}
