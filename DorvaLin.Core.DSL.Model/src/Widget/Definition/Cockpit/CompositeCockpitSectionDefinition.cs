/*
 * A cockpit section made of one main embedded list for MainObjectTypeName plus embedded lists
 * keyed by other object types. It is registered under the name
 * "dorvalin.cockpit.AppointmentCockpitSectionDefinition".
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit
{
	[WidgetDefinitionFullName("dorvalin.cockpit.AppointmentCockpitSectionDefinition")]
	public class CompositeCockpitSectionDefinition : WidgetDefinition, ICockpitDefinition
	{
		public ObjectTypeName MainObjectTypeName { get; set; }

		public CockpitEmbeddedListDefinition MainDefinition { get; set; }

		/// <summary>
		/// Starts out empty rather than null, so entries can be added without creating the
		/// dictionary first.
		/// </summary>
		public Dictionary<ObjectTypeName, CockpitEmbeddedListDefinition> SecondaryDefinitions { get; set; } = new Dictionary<ObjectTypeName, CockpitEmbeddedListDefinition>();
	}
}
