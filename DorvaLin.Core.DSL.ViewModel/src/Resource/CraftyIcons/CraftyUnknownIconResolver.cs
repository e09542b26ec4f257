using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    /// <summary>
    /// Null-object for the unknown branch (no entity group): always returns the style specific unknown icon.
    /// </summary>
    public abstract class CraftyUnknownIconResolver : CraftyIconResolver
    {
        /// <summary>
        /// The icon parameters are never inspected, so any input gives the same descriptor.
        /// </summary>
        protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(CrossCraftyIcon icon)
        {
            return FallbackResourceIconDescriptor;
        }

        /// <summary>
        /// Classic unknown resource set.
        /// </summary>
        public class CraftyUnknownClassicIconResolver : CraftyUnknownIconResolver
        {
            /// <summary>
            /// This is the same name as the classic record fallback, so unknown and unmapped
            /// records look identical.
            /// </summary>
            protected override string FallbackResourceName => "item_icon_unknown";
        }

        /// <summary>
        /// Duotone unknown resource set.
        /// </summary>
        public class CraftyUnknownDuotoneIconResolver : CraftyUnknownIconResolver
        {
            protected override string FallbackResourceName => "item_icon_unknown_duotone";
        }
    }
}
