/*
 * Declares modifier callbacks for loaded app definitions, object types and settings. The settings
 * callback also receives IServerSettings, which is why the server settings namespace is imported.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Base.Setting.Server;

namespace DorvaLin.Core.Framework.Definition.Modifier
{
	public interface IDefinitionModifier
	{
		void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions);
		void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions);
		void OnSettingsLoaded(ICraftyAppDefinitions craftyAppDefinitions, IServerSettings serverSettings);
	}
}
