using System;

namespace DorvaLin.Core.DSL.Model.Widget.Attribute
{
    /// <summary>
    /// Names the static factory method the widget loader calls to build a property of the marked
    /// type from its raw JSON value, instead of calling a constructor. With
    /// SpecifyExtendedParameters the method also receives a WidgetPropertyExtendedParameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CreateWidgetPropertyUsingMethodAttribute : System.Attribute
    {
        public string MethodName { get; }

        public bool SpecifyExtendedParameters { get; set; }

        public CreateWidgetPropertyUsingMethodAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }
}
