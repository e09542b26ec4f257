/*
 * Three intents numbered 0 to 2; Open, as 0, is also the default.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public enum FileOpeningIntent
    {
        Open,
        Upload,
        UploadIntoContext,
    }
}
