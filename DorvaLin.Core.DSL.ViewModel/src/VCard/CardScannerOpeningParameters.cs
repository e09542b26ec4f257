/*
 * Mutable command and link target, serialized to JSON when the card scanner app is launched.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public class CardScannerOpeningParameters
    {
        public string Command { get; set; }

        public LinkTarget LinkTarget { get; set; }
    }
}
