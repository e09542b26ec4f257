/*
 * Builds a field icon name from the icon name of base in-app icons and uses "fieldicon_square" for
 * everything else.
 */
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public class CraftyFieldIconResolver : CraftyIconResolver
    {
        protected override string FallbackResourceName => "fieldicon_square";

        protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(
            CrossCraftyIcon icon)
        {
            if (icon.ParameterCount < 2)
                return FallbackResourceIconDescriptor;

            var inAppHandle = icon.GetParameterOrDefault(0);
            var resourceName = icon.GetParameterOrDefault(1);
            if (inAppHandle != "smartdesign.base" || string.IsNullOrEmpty(resourceName))
                return FallbackResourceIconDescriptor;

            // The name is lowercased and its hyphens become underscores, so "Phone-Mobile" gives
            // "fieldicon_phone_mobile". The result is not checked against any table.
            return ResourceIconDescriptor(
                "fieldicon_" + resourceName.ToLowerInvariant().Replace('-', '_'));
        }
    }
}
