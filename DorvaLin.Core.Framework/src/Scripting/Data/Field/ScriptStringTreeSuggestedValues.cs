/*
 * Exposes a suggestion tree to scripts as dynamic properties. The property names are the distinct
 * non-empty database-language values of its nodes, in depth-first pre-order. Reading a name
 * returns the value of the first node whose database-language value equals it, or Undefined when
 * no node matches.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	[ScriptObjectWithUndefinedProperties]
	public class ScriptStringTreeSuggestedValues : ScriptObjectBase
	{
		public ScriptStringTreeSuggestedValues(Tree<StringTreeSuggestNodeDescription> tree)
		{
			Tree = tree;
		}

		public Tree<StringTreeSuggestNodeDescription> Tree { get; }

		public override IEnumerable<string> GetUndefinedPropertyNames()
		{
			return Tree.GetDepthFirstPreOrderEnumerator()
				.Select(value => value.GetDatabaseLanguageValue())
				.Where(value => !string.IsNullOrEmpty(value))
				.Distinct();
		}

		public override object GetUndefinedPropertyValue(string databaseLanguageValue)
		{
			var node = Tree.GetDepthFirstPreOrderEnumerator().FirstOrDefault(value => value.DatabaseLanguageValueEquals(databaseLanguageValue));
			if (node == null)
			{
				return ScriptValues.Undefined;
			}
			return node.Value;
		}
	}
}
