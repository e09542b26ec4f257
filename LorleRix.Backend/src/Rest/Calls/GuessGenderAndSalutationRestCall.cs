/*
 * Describes a v6.0 POST that asks the server to guess gender and salutation from name parts. The
 * parts are sent as a JSON body, which is built fresh each time PostBody is read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestServerInterfaceVersion("v6.0")]
	[HttpMethodPost(nameof(PostBody))]
	[HttpHeader("Content-Type", "application/json")]
	[HttpHeader("Accept", "application/json")]
	[RestPath("type/address/salutation")]
	public sealed class GuessGenderAndSalutationRestCall : XrmRestCall<GuessedGenderAndSalutation>
	{
		public string Name { get; set; }
		public string ChristianName { get; set; }
		public string PreferredLanguage { get; set; }
		public string Gender { get; set; }
		public string NamePrefix { get; set; }

		public JObject PostBody => GeneratePostBody();

		public GuessGenderAndSalutationRestCall(string name, string christianName, string preferredLanguage, string gender, string namePrefix)
		{
			Name = name;
			ChristianName = christianName;
			// The language is lowercased once here, and null stays null.
			PreferredLanguage = preferredLanguage?.ToLower();
			Gender = gender;
			NamePrefix = namePrefix;
		}

		/// <summary>
		/// A missing name, christian name, language or gender is sent as an empty string.
		/// NAMEPREFIX is added only when it has text, so a null or empty prefix leaves the key out.
		/// </summary>
		private JObject GeneratePostBody()
		{
			var generalObject = new JObject
			{
				{ "NAME", Name ?? string.Empty },
				{ "CHRISTIANNAME", ChristianName ?? string.Empty },
				{ "PREFERREDLANGUAGE", PreferredLanguage ?? string.Empty },
				{ "GENDER", Gender ?? string.Empty }
			};

			if (!string.IsNullOrEmpty(NamePrefix))
			{
				generalObject["NAMEPREFIX"] = NamePrefix;
			}

			return JObject.FromObject(generalObject);
		}
	}
}
