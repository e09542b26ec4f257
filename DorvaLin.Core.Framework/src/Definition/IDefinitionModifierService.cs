/*
 * Declares three callbacks a service receives for loaded app definitions, object types and
 * settings. Unlike IDefinitionModifier, the settings callback here takes no server settings.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.Framework.Definition
{
	public interface IDefinitionModifierService
	{
		void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions);
		void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions);
		void OnSettingsLoaded(ICraftyAppDefinitions craftyAppDefinitions);
	}
}
