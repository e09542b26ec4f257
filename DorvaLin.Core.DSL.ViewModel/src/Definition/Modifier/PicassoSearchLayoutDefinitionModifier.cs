/*
 * Rebuilds the read state of the Picasso search form so that its content is a single
 * PicassoSearchLayoutDefinition holding a flat list of widgets. After app definitions load, the
 * read state is looked up. CreatePicassoSearchLayout then walks the old content tree depth-first
 * through CollectContentWidgetDefinitions, which keeps search tables, dissolves containers into
 * their children and keeps every other widget as it is.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.PicassoSearch;
using DorvaLin.Core.DSL.Model.Widget.Definition.SmartSearch;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	/// <summary>
	/// Replaces the content of the Picasso search state with a PicassoSearchLayoutDefinition holding the flattened content widgets.
	/// </summary>
	[DefinitionModifier]
	public class PicassoSearchLayoutDefinitionModifier : DefinitionModifierBase
	{
		public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
		{
			StateDefinition stateDefinition = GetStateDefinition(craftyAppDefinitions, "smartdesign.picassosearch", "smartdesign.picassosearch.PicassoSearch", FormState.Read);
			// If the app, form or read state cannot be found, the definitions are left unchanged.
			if (stateDefinition == null) return;

			stateDefinition.Content = CreatePicassoSearchLayout(stateDefinition.Content);
		}

		private IBaseWidgetDefinition CreatePicassoSearchLayout(IBaseWidgetDefinition rootWidgetDefinition)
		{
			IList<IBaseWidgetDefinition> contentWidgetDefinitions = new List<IBaseWidgetDefinition>();
			// The list fills in tree order. For example, a container holding [table whose Child is
			// a label, button] ends up as [table, label, button].
			CollectContentWidgetDefinitions(rootWidgetDefinition, contentWidgetDefinitions);

			return new PicassoSearchLayoutDefinition
			{
				Children = contentWidgetDefinitions
			};
		}

		private void CollectContentWidgetDefinitions(IBaseWidgetDefinition widgetDefinition, IList<IBaseWidgetDefinition> contentWidgetDefinitions)
		{
			if (widgetDefinition is ISmartSearchTableDefinition tableDefinition)
			{
				// The table is kept as one entry, but its single Child is also walked, so both the
				// table and the widgets under it land in the flat list.
				contentWidgetDefinitions.Add(widgetDefinition);
				if (tableDefinition.Child != null)
				{
					CollectContentWidgetDefinitions(tableDefinition.Child, contentWidgetDefinitions);
				}
			}
			else if (widgetDefinition is IContainerDefinition containerDefinition)
			{
				foreach (IBaseWidgetDefinition childWidgetDefinition in containerDefinition.Children)
				{
					CollectContentWidgetDefinitions(childWidgetDefinition, contentWidgetDefinitions);
				}
			}
			else
			{
				contentWidgetDefinitions.Add(widgetDefinition);
			}
		}
	}
}
