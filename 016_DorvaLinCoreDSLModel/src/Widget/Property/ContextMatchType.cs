namespace DorvaLin.Core.DSL.Model.Widget.Property
{
	public enum ContextMatchType
	{
		/// <summary>
		/// Unknown is declared first, so it is the enum's default value.
		/// </summary>
		Unknown,
		ObjectType,
		DataObject,
		MassData,
		DataObjectMassData,
		DossierMassData,
		LinkMassData
	}
}
