/*
 * Names the two forms a vCard image can take: Base64 or Uri.
 */
namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public enum VCardImageType
    {
        Base64,
        Uri
    }
}
