/*
 * Holds const names of placeholder images for person and company addresses and for products.
 */
namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public static class ImageResourceNames
    {
        public const string AddressPersonPlaceholder = "businesscard_icon_address_person";

        public const string AddressCompanyPlaceholder = "businesscard_icon_address_company";

        public const string ProductImagePlaceholder = "product_placeholder";
    }
}
