using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Core.DSL.Model.Navigation
{
    /// <summary>
    /// An intent raised right after a transition's form opened, in the given mode.
    /// </summary>
    public class AutoNavigationDefinition
    {
        public string IntentId { get; }

        public FormState Mode { get; }

        public AutoNavigationDefinition(string intentId, FormState mode)
        {
            IntentId = intentId;
            Mode = mode;
        }
    }
}
