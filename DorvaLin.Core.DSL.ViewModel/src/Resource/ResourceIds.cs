/*
 * Holds one const prefix string whose value ends with a slash.
 */
namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public static class ResourceIds
    {
        public const string PRODUCT_SPECIFIC_RESOURCE_NAME_PREFIX = "ProductSpecific/";
    }
}
