/*
 * Decides whether the app uses the default headers by inspecting the base in-app, looked up either
 * in an in-app repository or in a definitions collection.
 */
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
	public static class InAppDefinitionUtils
	{
		public static bool UsesDefaultHeaders([NotNull] IInAppDefinitionRepository inAppDefinitionRepository)
		{
			if (!inAppDefinitionRepository.TryGetInApp("smartdesign.base", out var baseInAppDefinition))
				return true;

			return !UsesLegacyHeaders(baseInAppDefinition);
		}

		public static bool UsesDefaultHeaders([NotNull] ICraftyAppDefinitions craftyAppDefinitions)
		{
			if (!craftyAppDefinitions.InApps.TryGetValue("smartdesign.base", out var baseInAppDefinition))
				return true;

			return !UsesLegacyHeaders(baseInAppDefinition);
		}

		/// <summary>
		/// Legacy means the base list form's read state has a configurable header. A missing state
		/// counts as not legacy, so UsesDefaultHeaders returns true, just as it does when the base
		/// in-app is absent.
		/// </summary>
		private static bool UsesLegacyHeaders([NotNull] InAppDefinition baseInAppDefinition)
		{
			// ReSharper disable once SimplifyConditionalTernaryExpression
			return baseInAppDefinition.TryGetFormStateDefinition("smartdesign.base.List", FormState.Read, out StateDefinition defaultListState)
				? defaultListState.Header is IConfigurableFormHeaderDefinition
				: false;
		}
	}
}
