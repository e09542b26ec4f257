/*
 * A script object whose contents are enumerated through a non-generic IEnumerable.
 */
using System.Collections;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Scripting.Interop.Iteration
{
    public interface IIterableScriptObject
    {

        IEnumerable GetEnumerable();

    }
}
