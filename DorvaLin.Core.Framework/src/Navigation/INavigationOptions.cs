/*
 * Read-only options carried with a navigation: flags, form parameters and an exported context.
 */
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    public interface INavigationOptions
    {

        NavigationFlags Flags { get; }


        IFormParameters FormParameters { get; }


        IExportedContext ExportedContext { get; }

    }
}
