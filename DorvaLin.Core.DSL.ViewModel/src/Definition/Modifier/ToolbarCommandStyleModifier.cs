/*
 * After app definitions load, sets the style of three commands to CommandStyle.Default: the base
 * cancel command, the base apply link command and the opportunity apply command. The opportunity
 * apply command also takes its label from the OpportunityPositionEditApplyCaption string. Any of
 * the three that the app definitions lack is skipped.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	/// <summary>
	/// Resets the style of the standard toolbar cancel and apply commands to the default style.
	/// </summary>
	[DefinitionModifier]
	public class ToolbarCommandStyleModifier : DefinitionModifierBase
	{
		public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
		{
			if (craftyAppDefinitions.Commands.TryGetValue("smartdesign.base.cancel", out CommandDefinition cancelCommand))
			{
				cancelCommand.Style = CommandStyle.Default;
			}

			if (craftyAppDefinitions.Commands.TryGetValue("smartdesign.base.apply_link", out CommandDefinition applyCommand))
			{
				applyCommand.Style = CommandStyle.Default;
			}

			if (craftyAppDefinitions.Commands.TryGetValue("smartdesign.opportunity.apply", out CommandDefinition applyCommand2))
			{
				applyCommand2.Style = CommandStyle.Default;
				applyCommand2.Label = Strings.OpportunityPositionEditApplyCaption;
			}
		}
	}
}
