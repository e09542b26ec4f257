using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// The attributes specified in this assembly provide a means of looking up widget
    /// views to be used for rendering a widget view model.
    /// </summary>
    public abstract class WidgetViewAttributeBase : TypeCacheAttribute
    {
        /// <summary>
        /// Identifies the corresponding widget view model for which the associated
        /// widget view is to be used for rendering.
        /// </summary>
        public Type WidgetViewModelType { get; }

        /// <summary>
        /// The form state in which the widget view model is expected to occur for this type mapping.
        /// defaults to <see cref="FormState.Read"/>.
        /// </summary>
        public FormState FormState { get; }

        /// <summary>
        /// The <see cref="FormStyle"/> in which the widget view is expected to occur for this type mapping.
        /// defaults to <see cref="FormStyle.Default"/>
        /// </summary>
        public FormStyle FormStyle { get; }

        /// <summary>
        /// Widget view lookups are keyed by the view model type, so state and style only narrow the
        /// search among attributes with that key.
        /// </summary>
        public override object Key => WidgetViewModelType;

        protected WidgetViewAttributeBase(Type widgetViewModelType, FormState formState = FormState.Read, FormStyle formStyle = FormStyle.Default)
        {
            WidgetViewModelType = widgetViewModelType;
            FormState = formState;
            FormStyle = formStyle;
        }
    }
}
