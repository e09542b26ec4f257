/*
 * Immutable pair of caption and description text that summarises a parent object.
 */
namespace LorleRix.Backend.Services.Linking
{
	public class ParentSummary
	{
		public string Caption { get; }
		public string Description { get; }

		public ParentSummary(string caption, string description)
		{
			Caption = caption;
			Description = description;
		}
	}
}
