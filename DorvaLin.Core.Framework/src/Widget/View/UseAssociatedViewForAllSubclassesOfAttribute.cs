using System;

namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// Attribute which is to be applied to view model classes in order to help the
    /// widget view search mechanism.
    /// It should be set on view model classes which should make this search mechanism
    /// also return the view which was registered for the specific view model type to
    /// preferably for all its subclasses.
    /// </summary>
    /// <example>
    /// <code language="cs">
    /// [UseAssociatedViewForAllSubclassesOf(typeof(StackingWidgetViewModel))]
    /// public class SucceedingStackingWidgetViewModel : StackingWidgetViewModel
    /// {
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Class)]
    public class UseAssociatedViewForAllSubclassesOfAttribute : Attribute
    {
        /// <summary>
        /// Holds the type passed to the constructor; the class the attribute decorates is not
        /// recorded here.
        /// </summary>
        public Type ViewModelType { get; }

        public UseAssociatedViewForAllSubclassesOfAttribute(Type thisViewModelType)
        {
            ViewModelType = thisViewModelType;
        }
    }
}
