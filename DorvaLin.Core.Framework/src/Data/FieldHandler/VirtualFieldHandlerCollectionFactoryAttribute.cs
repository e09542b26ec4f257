/*
 * Memberless marker attribute derived from AppConstructAttribute, shaped like
 * VirtualFieldHandlerAttribute.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public class VirtualFieldHandlerCollectionFactoryAttribute : AppConstructAttribute
    {
    }
}
