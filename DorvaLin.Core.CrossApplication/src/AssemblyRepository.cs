/*
 * Plain holder for the cross and platform core and product assemblies and the app construct
 * assemblies; every property is freely settable and unchecked.
 */
using System.Reflection;
using DorvaLin.Core.Base.Interface;

namespace DorvaLin.Core.CrossApplication
{
    public class AssemblyRepository : IAssemblyRepository
    {
        public Assembly CrossCoreAssembly { get; set; }

        public Assembly CrossProductAssembly { get; set; }

        public Assembly PlatformCoreAssembly { get; set; }

        public Assembly PlatformProductAssembly { get; set; }

        public Assembly[] AppConstructAssemblies { get; set; }
    }
}
