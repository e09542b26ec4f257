namespace DorvaLin.Core.DSL.Model.Navigation
{
    /// <summary>
    /// Opens the form TargetFormId when the intent IntentId is raised, optionally followed by an
    /// automatic navigation.
    /// </summary>
    public class TransitionDefinition
    {
        public string IntentId { get; }

        public string TargetFormId { get; }

        public AutoNavigationDefinition AutoNavigation { get; set; }

        public TransitionDefinition(string intentId, string targetFormId)
        {
            IntentId = intentId;
            TargetFormId = targetFormId;
        }
    }
}
