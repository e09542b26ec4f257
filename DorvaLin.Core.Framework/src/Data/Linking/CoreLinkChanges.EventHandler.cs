/*
 * Handler signature that receives the object whose links changed and the arguments describing the
 * change.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Linking
{
    public delegate void CoreLinkChangedEventHandler(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs);
}
