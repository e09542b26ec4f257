/*
 * Yields the direct child widgets of a widget definition, one level deep, for each of the three
 * child-owner kinds. Because the method is an iterator, nothing runs until the caller enumerates
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.Framework.Definition
{
    public static class WidgetDefinitionExtensions
    {
        public static IEnumerable<IBaseWidgetDefinition> CollectChildren(this IBaseWidgetDefinition widgetDefinition)
        {
            // The type checks run in order and only the first match is used, so a widget
            // implementing several owner interfaces gives only its single child.
            if (widgetDefinition is ISingleChildOwnerWidgetDefinition singleChildOwner)
            {
                if (singleChildOwner.Child != null)
                {
                    yield return singleChildOwner.Child;
                }
            }
            else if (widgetDefinition is IMultipleChildOwnerWidgetDefinition multipleChildOwner)
            {
                // A null Children collection yields nothing, because of the fallback to an empty
                // sequence.
                foreach (var child in multipleChildOwner.Children?.NotNull() ?? Enumerable.Empty<IBaseWidgetDefinition>())
                {
                    yield return child;
                }
            }
            else if (widgetDefinition is ICustomChildOwnerWidgetDefinition customChildOwner)
            {
                // GetChildren is called again on each enumeration, because the iterator body
                // re-runs every time.
                foreach (var child in customChildOwner.GetChildren()?.NotNull() ?? Enumerable.Empty<IBaseWidgetDefinition>())
                {
                    yield return child;
                }
            }
        }
    }
}
