/*
 * Extension methods that open streams over resources embedded in an assembly. The assembly is
 * either given or found from an object's runtime type. Resources are looked up either by a dotted
 * name built from the assembly's simple name, or by the first manifest name ending with a given
 * suffix.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelreRa.Extensions
{
  public static class AssemblyExtensions
  {
    public static Assembly GetContainingAssembly(this object objectFromAssembly)
    {
      // The object's runtime type decides the assembly, so a subclass instance from another
      // assembly resolves to that other assembly.
      return objectFromAssembly.GetType().GetTypeInfo().Assembly;
    }

    public static Stream ReadResourceStream(this object objectFromAssembly, string nameSpace, string resourceName)
    {
      var assembly = objectFromAssembly.GetContainingAssembly();
      return assembly.ReadResourceStream(nameSpace, resourceName);
    }

    public static Stream ReadResourceStream(this Assembly assembly, string nameSpace, string resourceName)
    {
      string filePath;
      if (String.IsNullOrEmpty(nameSpace))
      {
        // With no namespace the name is "<assembly name>.<resourceName>". For example, assembly
        // "Lib" with nameSpace "Data" and resource "a.json" gives "Lib.Data.a.json".
        filePath = assembly.GetName().Name + "." + resourceName;
      }
      else
      {
        filePath = assembly.GetName().Name + "." + nameSpace + "." + resourceName;
      }

      return assembly.GetManifestResourceStream(filePath);
    }

    public static Stream FindAndReadResourceStream(this object objectFromAssembly, string resourceName)
    {
      var assembly = objectFromAssembly.GetContainingAssembly();
      return assembly.FindAndReadResourceStream(resourceName);
    }

    public static Stream FindAndReadResourceStream(this Assembly assembly, string resourceName)
    {
      // The suffix match ignores case, and the first matching name in manifest order wins.
      var resourceFile = assembly.GetManifestResourceNames().FirstOrDefault(path => path.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase));
      if (resourceFile != null)
      {
        return assembly.GetManifestResourceStream(resourceFile);
      }

      return null;
    }
  }
}
