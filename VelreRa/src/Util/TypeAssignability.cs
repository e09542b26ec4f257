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
		NotAssignable,
		// The names the framework's field handlers use: AutomaticallyWrapped is the null
		// defaulting case. The checker returns neither Equal nor RequiresBoxing (an identical type
		// gives Assignable).
		AutomaticallyWrapped = AssignableViaNullDefaulting,
		Equal = NotAssignable + 1,
		RequiresBoxing = NotAssignable + 2
	}
}
