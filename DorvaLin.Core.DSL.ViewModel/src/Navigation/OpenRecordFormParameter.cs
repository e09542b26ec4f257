/*
 * Serves as an abstract, empty base type for form parameters passed when opening records.
 */
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public abstract class OpenRecordFormParameter : IFormParameter
    {
        protected OpenRecordFormParameter()
        {
        }
    }
}
