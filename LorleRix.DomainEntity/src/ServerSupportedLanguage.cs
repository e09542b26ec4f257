/*
 * Language offered by the server, given as a key with its display text and converted by
 * ServerSupportedLanguageConverter. Two instances are equal when both key and display value match
 * by ordinal string equality, and the hash XORs the two.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(ServerSupportedLanguageConverter))]
    [PublicAPI]
	public class ServerSupportedLanguage
	{
		public string Key { get; }
		public string DisplayValue { get; }

		public ServerSupportedLanguage(string key, string displayValue)
		{
			Key = key;
			DisplayValue = displayValue;
		}

		public override bool Equals(object obj)
		{
			var that = obj as ServerSupportedLanguage;
			return Key.Equals(that?.Key) && DisplayValue.Equals(that?.DisplayValue);
		}

		public override int GetHashCode()
		{
			return Key.GetHashCode() ^ DisplayValue.GetHashCode();
		}
	}
}
