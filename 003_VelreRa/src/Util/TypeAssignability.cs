namespace VelreRa.Util
{
	/// <summary>
	/// Describes whether a value of one type can be assigned to another, with null defaulting as a
	/// middle case.
	/// </summary>
	public enum TypeAssignability
	{
		Assignable,
		AssignableViaNullDefaulting,
		NotAssignable
	}
}
