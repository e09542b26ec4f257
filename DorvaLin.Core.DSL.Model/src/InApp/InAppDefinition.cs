using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.InApp
{
    /// <summary>
    /// One app of the app definitions: its forms, the transitions from intents to forms, its
    /// translations and script modules.
    /// </summary>
    public class InAppDefinition
    {
        public string Id { get; }

        public string IconHash { get; }

        /// <summary>
        /// The app's icon, downloaded under IconHash.
        /// </summary>
        public CrossCraftyIcon Icon { get; }

        public bool Standalone { get; set; } = true;

        public TranslationProperty Name { get; set; }

        public Color? Color { get; set; }

        public string ProductKey { get; set; }

        /// <summary>
        /// Null when the app names no target clients.
        /// </summary>
        public ISet<TargetClient> TargetClients { get; set; }

        public IDictionary<string, FormDefinition> Forms { get; set; } = new Dictionary<string, FormDefinition>();

        public Dictionary<string, string> Translations { get; set; } = new Dictionary<string, string>();

        public ScriptingModuleBundleDefinition ScriptModules { get; set; }

        public IntentProperty InitialIntent { get; set; }

        public IList<TransitionDefinition> ExternalTransitions { get; set; } = new List<TransitionDefinition>();

        public IList<TransitionDefinition> InternalTransitions { get; set; } = new List<TransitionDefinition>();

        public InAppDefinition(string id) : this(id, null)
        {
        }

        public InAppDefinition(string id, string iconHash)
        {
            Id = id;
            IconHash = iconHash;
            Icon = CrossCraftyIcon.CreateInAppIcon(iconHash, id);
        }
    }
}
