/*
 * Saving takes the same context type as loading, so both strategies share state.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedTextField
{
    public interface IFormattedFieldSavingStrategy
    {
        void Save(IFormattedFieldLoadingStrategyContext context);
    }
}
