/*
 * Marker attribute for classes only; it has no members.
 */
using System;

namespace DorvaLin.Android.Core.Views.Widget
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InflateWidgetViewAttribute : Attribute
    {
    }
}
