/*
 * Three preview choices, numbered 0 to 2 in declaration order.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview
{
    public enum BusinessCardPreviewResultAction
    {
        Cancel,
        Continue,
        ScanBackSide,
    }
}
