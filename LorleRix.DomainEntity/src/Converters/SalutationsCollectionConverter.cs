/*
 * Converts per-country salutation sets between a model keyed by gender and a flat JSON list of
 * salutation entries. Writing expands each set's address terms and letters into entries paired by
 * position. Reading groups the entries by gender back into arrays of terms and letters. The reader
 * accepts either an array of sets or one bare array of entries, and tells them apart by the
 * presence of a "gender" property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    /// <summary>
    /// JSON of the salutations of a country: an array of {"preferredValue": value or null,
    /// "salutations": [{"gender", "addressTerm", "addressLetter"}, ...]}. A plain array of
    /// salutations (one set without preferred value) is read too.
    /// </summary>
    public class SalutationsCollectionConverter : EntityConverter<SalutationsCollection>
    {
        protected override void WriteJson(JsonWriter writer, SalutationsCollection entity, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var salutations in entity)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("preferredValue");
                // A null PreferredValue is written as JSON null and reads back as null.
                writer.WriteValue(salutations.PreferredValue);
                writer.WritePropertyName("salutations");
                serializer.Serialize(writer, ToSalutationList(salutations));
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        private static IEnumerable<Salutation> ToSalutationList(Salutations salutations)
        {
            // Genders are taken from both dictionaries, so a gender that has only letters still
            // produces entries.
            var genders = (salutations.AddressTerms?.Keys ?? Enumerable.Empty<Gender>())
                .Union(salutations.AddressLetters?.Keys ?? Enumerable.Empty<Gender>());
            foreach (var gender in genders)
            {
                var terms = GetValues(salutations.AddressTerms, gender);
                var letters = GetValues(salutations.AddressLetters, gender);
                // Terms and letters of one gender are paired by index, and the shorter side is
                // padded with null: terms [A, B] and letters [X] give (A, X) and (B, null).
                for (var index = 0; index < Math.Max(terms.Length, letters.Length); index++)
                {
                    yield return new Salutation
                    {
                        Gender = gender.ToString().ToUpperInvariant(),
                        AddressTerm = index < terms.Length ? terms[index] : null,
                        AddressLetter = index < letters.Length ? letters[index] : null
                    };
                }
            }
        }

        private static string[] GetValues(IReadOnlyDictionary<Gender, string[]> values, Gender gender)
        {
            // A missing dictionary, a missing gender and a null array all count as no values.
            return values != null && values.TryGetValue(gender, out var genderValues) && genderValues != null ? genderValues : new string[0];
        }

        protected override SalutationsCollection ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var rootToken = JToken.Load(reader, LoadSettings);
            // Any root that is not an array, including an object, yields an empty collection.
            if (!(rootToken is JArray rootArray))
            {
                return new SalutationsCollection();
            }

            // One object with a gender property is enough to read the whole array as a single set.
            // Objects without a gender are then dropped by the gender filter in CreateSalutations.
            if (rootArray.OfType<JObject>().Any(item => item["gender"] != null))
            {
                return new SalutationsCollection(new[] { CreateSalutations(null, rootArray, serializer) });
            }

            return new SalutationsCollection(rootArray
                .OfType<JObject>()
                .Select(item => CreateSalutations(item.Value<string>("preferredValue"), item["salutations"] as JArray, serializer)));
        }

        private static Salutations CreateSalutations(string preferredValue, JArray salutationArray, JsonSerializer serializer)
        {
            // A missing salutations array gives a set with empty dictionaries.
            var salutationList = salutationArray?.OfType<JObject>().Select(item => item.ToObject<Salutation>(serializer)).ToList() ?? new List<Salutation>();
            // Entries whose gender names no Gender member are dropped.
            var byGender = salutationList
                .Select(salutation => new { Gender = ParseGender(salutation.Gender), Salutation = salutation })
                .Where(item => item.Gender.HasValue)
                .GroupBy(item => item.Gender.Value)
                .ToList();

            // Null and empty values are left out, so the null padding written by ToSalutationList
            // disappears again. An entry with letter X and no term adds only to the letters.
            var addressTerms = byGender.ToDictionary(
                group => group.Key,
                group => group.Select(item => item.Salutation.AddressTerm).Where(value => !string.IsNullOrEmpty(value)).ToArray());
            var addressLetters = byGender.ToDictionary(
                group => group.Key,
                group => group.Select(item => item.Salutation.AddressLetter).Where(value => !string.IsNullOrEmpty(value)).ToArray());

            return new Salutations(preferredValue, addressTerms, addressLetters);
        }

        private static Gender? ParseGender(string gender)
        {
            return Enum.TryParse(gender, true, out Gender parsedGender) ? parsedGender : (Gender?)null;
        }
    }
}
