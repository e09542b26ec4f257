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
		LinkMassData,

		/// <summary>
		/// The context matcher's names for the same match types.
		/// </summary>
		ObjectTypeContext = ObjectType,
		DataObjectContext = DataObject,
		MassDataContext = MassData,
		DataObjectMassDataContext = DataObjectMassData,
		DossierMassDataContext = DossierMassData,
		LinkMassDataContext = LinkMassData
	}
}
