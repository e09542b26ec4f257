/*
 * Carries a duration and its field definition between a standalone form and DurationEditViewModel,
 * which reads and rewrites Duration.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Duration
{
    public class DurationEditStandaloneFormContext : Core.Framework.Form.IStandaloneFormContext
    {
        public System.TimeSpan Duration { get; set; }
        public Core.DSL.Model.Data.IFieldDefinition FieldDefinition { get; set; }

        public DurationEditStandaloneFormContext()
        {
        }
    }
}
