/*
 * Command parameters that carry the card scanner's opening parameters and a parsed vCard together;
 * both are null until they are set.
 */
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Parameter
{
    public class BusinessCardCommandParameters : CommandParameters
    {
        public CardScannerOpeningParameters Parameters { get; set; }
        public VCard.VCard VCard { get; set; }
    }
}
