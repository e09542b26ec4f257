/*
 * Parameters for the new-survey command, carrying the data object the survey starts from.
 */
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class NewSurveyParameters : CommandParameters
    {
        public ICoreDataObject SourceCoreDataObject { get; set; }
    }
}
