/*
 * The values are powers of two, so features combine; for example, DataContext | Validation equals
 * 3.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting
{
    [Flags]
    public enum ScriptOptionalFeatures
    {

        None = 0,
        DataContext = 1,
        Validation = 2,
        ScriptedFields = 4

    }
}
