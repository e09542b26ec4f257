/*
 * Lets Java comparisons use the typed CompareTo by casting the argument to Group.
 */
using System;
using Android.OS;
using Java.Interop;

namespace DE.Zaldetor.Radialmenulib
{
	public partial class Group : global::Java.Lang.IComparable
	{
		int global::Java.Lang.IComparable.CompareTo(global::Java.Lang.Object obj)
		{
			return this.CompareTo ((Group) obj);
		}
	}
}
