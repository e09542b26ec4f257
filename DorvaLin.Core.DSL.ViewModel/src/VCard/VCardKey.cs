/*
 * Parses a vCard field name such as "TEL;TYPE=WORK" into its leading key and a dictionary of
 * parameters, keeping the raw text for prefix lookups; equality and hashing treat the key without
 * regard to case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
	public sealed class VCardKey
	{
		#region Static Fields and Constants
		/// <summary>
		/// The lazy key stops at the first ';' and each later ';' starts a new captured parameter;
		/// an empty name cannot match.
		/// </summary>
		private static readonly Regex s_KeyRegex = new Regex("^(?'key'.+?)(?'parameters';.+?)*$");
		/// <summary>
		/// Name runs up to the first '=', value is the rest; "CELL" yields ("CELL", ""),
		/// "TYPE=WORK" yields ("TYPE", "WORK").
		/// </summary>
		private static readonly Regex s_ParameterRegex = new Regex("^;(?'parameter'.+?)(=(?'value'.*?))?$");
		#endregion

		#region Properties
		public string Key { get; }
		public IDictionary<string, string> Parameters { get; }
		public string OriginalFieldName { get; }
		#endregion

		#region Constructors
		private VCardKey(string originalFieldName, string key, IDictionary<string, string> parameters)
		{
			Key = key;
			Parameters = parameters;
			OriginalFieldName = originalFieldName;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Compares only the key part, ignoring case and parameters, so "tel" matches "TEL;CELL".
		/// </summary>
		public bool IsKey(string key)
		{
			return Key.Equals(key, StringComparison.OrdinalIgnoreCase);
		}

		public static VCardKey ValueOf(string vcardFieldName)
		{
			var keyMatch = s_KeyRegex.Match(vcardFieldName);

			if (!keyMatch.Success)
			{
				throw MalformedVCardException.MissingFieldName;
			}

			string key = keyMatch.Groups["key"].Value;

			// Distinct by parameter name keeps the first occurrence, so "X;A=1;A=2" stores A=1 and
			// ToDictionary sees no duplicate names.
			var parameters = keyMatch.Groups["parameters"].Captures
				.ToEnumerable()
				.Select(ParseParameter)
				.Distinct(VCardKeyValuePairComparer.Default)
				.ToDictionary(pair => pair.Key, pair => pair.Value);

			return new VCardKey(vcardFieldName, key, parameters);
		}

		private static KeyValuePair<string, string> ParseParameter(Capture match)
		{
			var parameterMatch = s_ParameterRegex.Match(match.Value);
			string parameter = parameterMatch.Groups["parameter"].Value;
			string value = parameterMatch.Groups["value"].Value;
			return new KeyValuePair<string, string>(parameter, value);
		}
		#endregion

		#region Equality
		private bool Equals(VCardKey other)
		{
			return string.Equals(Key, other.Key, StringComparison.OrdinalIgnoreCase) && Equals(Parameters, other.Parameters);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var key = obj as VCardKey;

			return key != null && Equals(key);
		}

		public override int GetHashCode()
		{
			return ((Key != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Key) : 0) * 397) ^ (Parameters != null ? Parameters.GetHashCode() : 0);
		}
		#endregion
	}
}
