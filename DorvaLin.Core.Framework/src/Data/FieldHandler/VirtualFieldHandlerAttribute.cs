/*
 * Memberless marker attribute derived from AppConstructAttribute.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public class VirtualFieldHandlerAttribute : AppConstructAttribute
    {
    }
}
