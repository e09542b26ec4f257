/*
 * Creates a script permission owner from a core permission owner.
 */
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.Framework.Scripting.Permission
{
    public interface IScriptPermissionOwnerFactory
    {

        ScriptPermissionOwner CreateOwner(ICorePermissionOwner corePermissionOwner);

    }
}
