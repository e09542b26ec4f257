/*
 * Carries an in-app id string as a form parameter, stored unchanged from the constructor.
 */
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Layout
{
    public class DisplayedInAppFormParameter : IFormParameter
    {
        public string InAppId { get; }

        public DisplayedInAppFormParameter(string inAppId)
        {
            InAppId = inAppId;
        }
    }
}
