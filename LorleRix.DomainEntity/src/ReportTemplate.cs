/*
 * Value object for a report template, identified by object type, keyword and GUID, and read and
 * written through ReportTemplateConverter. Equality compares all three parts, and the hash XORs
 * their hash codes, so equal templates hash alike.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
	[PublicAPI]
	[JsonConverter(typeof(ReportTemplateConverter))]
	public class ReportTemplate
	{
		public ObjectTypeName ObjectTypeName { get; }
		public string KeyWord { get; }
		public GUID Guid { get; }

		public ReportTemplate(ObjectTypeName objectTypeName, string keyword, GUID guid)
		{
			ObjectTypeName = objectTypeName;
			KeyWord = keyword;
			Guid = guid;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ReportTemplate;
			return ObjectTypeName.Equals(other?.ObjectTypeName)
				&& KeyWord.Equals(other?.KeyWord)
				&& Guid.Equals(other?.Guid);
		}

		public override int GetHashCode()
		{
			return ObjectTypeName.GetHashCode() ^ KeyWord.GetHashCode() ^ Guid.GetHashCode();
		}
	}
}
