using System.IO;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("apps/icon")]
	[QueryParameter(name: "type", value: "{TypeId}")]
	[QueryParameter(name: "w", value: "{Width}")]
	[QueryParameter(name: "h", value: "{Height}")]
	public class GetObjectTypeIconRestCall : XrmRestCall<Stream>
	{
		private string TypeId { get; }
		private int Width { get; }
		private int Height { get; }

		public GetObjectTypeIconRestCall(ObjectTypeName objectTypeName, ObjectTypeIconType iconType, int width,
			int height)
		{
			// Icon variants are picked by a suffix on the type name; for example, for type T the
			// View icon is "T-VIEW" and the LinkWith icon is "T-LINKWITH".
			switch (iconType)
			{
				case ObjectTypeIconType.View:
					TypeId = $"{objectTypeName}-VIEW";
					break;
				case ObjectTypeIconType.LinkWith:
					TypeId = $"{objectTypeName}-LINKWITH";
					break;
				// Every other icon type uses the plain type name.
				default:
					TypeId = objectTypeName.ToString();
					break;
			}

			// Width and height are sent unchanged as the w and h parameters.
			Width = width;
			Height = height;
		}
	}
}
