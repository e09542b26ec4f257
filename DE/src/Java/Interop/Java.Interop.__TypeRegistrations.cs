/*
 * Tells the runtime how to map Java class names in the de/zaldetor/radialmenulib package to
 * managed types.
 */
using System;

namespace Java.Interop
{
	internal class __TypeRegistrations
	{
		static string [] package_de_zaldetor_radialmenulib_mappings;

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string [] { "de/zaldetor/radialmenulib" },
				new Converter<string, Type> [] { lookup_de_zaldetor_radialmenulib_package });
		}

		/// <summary>
		/// Returns null when the Java name has no entry or the managed type name cannot be
		/// resolved.
		/// </summary>
		static Type Lookup (string [] mappings, string javaType)
		{
			string managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null)
				return null;
			return Type.GetType (managedType);
		}

		static Type lookup_de_zaldetor_radialmenulib_package (string klass)
		{
			// The mapping table is built on the first lookup and reused after that; entries have
			// the form Java name, colon, managed type name.
			if (package_de_zaldetor_radialmenulib_mappings == null) {
				package_de_zaldetor_radialmenulib_mappings = new string [] {
					"de/zaldetor/radialmenulib/Id:DE.Zaldetor.Radialmenulib.Id",
				};
			}
			return Lookup (package_de_zaldetor_radialmenulib_mappings, klass);
		}
	}
}
