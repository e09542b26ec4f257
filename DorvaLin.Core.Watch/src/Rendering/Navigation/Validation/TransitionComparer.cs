using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Watch.Rendering.Navigation.Validation
{
    /// <summary>
    /// Orders transitions most specific first: a target form that imports a data object of a type
    /// with a constraint comes before one that imports the type alone, which comes before one that
    /// imports no typed data object. Equally specific transitions compare equal, so a stable sort
    /// keeps their order.
    /// </summary>
    public class TransitionComparer : IComparer<Transition>
    {
        public int Compare(Transition x, Transition y)
        {
            return GetSpecificity(y).CompareTo(GetSpecificity(x));
        }

        private static int GetSpecificity(Transition transition)
        {
            var importedDataObject = transition?.FormDefinition?.Context?.GetPrimaryItemOfType<DataObjectContextItemDefinition>();
            if (importedDataObject?.ObjectType == null)
                return 0;
            return importedDataObject.Constraint == null ? 1 : 2;
        }
    }
}
