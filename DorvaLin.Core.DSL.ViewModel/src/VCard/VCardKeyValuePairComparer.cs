/*
 * Equality comparer for parameter pairs that looks only at the name, letting VCardKey drop
 * repeated parameters before building its dictionary.
 */
#region Using Directives
using System.Collections.Generic;
#endregion

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
	public sealed class VCardKeyValuePairComparer : IEqualityComparer<KeyValuePair<string, string>>
	{
		#region Static Fields and Constants
		public static readonly VCardKeyValuePairComparer Default = new VCardKeyValuePairComparer();
		#endregion

		#region Constructors
		private VCardKeyValuePairComparer() { }
		#endregion

		#region Methods
		/// <summary>
		/// Ordinal and case-sensitive: "TYPE" and "type" count as different names; values are
		/// ignored.
		/// </summary>
		public bool Equals(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
		{
			return string.Equals(x.Key, y.Key);
		}

		public int GetHashCode(KeyValuePair<string, string> pair)
		{
			return pair.Key?.GetHashCode() ?? 0;
		}
		#endregion
	}
}
