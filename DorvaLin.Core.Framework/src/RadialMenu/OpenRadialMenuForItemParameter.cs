using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.RadialMenu
{
    public class OpenRadialMenuForItemParameter : OpenRadialMenuParameter
    {
        internal object Item { get; }

        /// <summary>
        /// Create an instance of this class.
        /// </summary>
        /// <param name="position">The position where the radial menu should be opened.</param>
        public OpenRadialMenuForItemParameter(CrossPoint position, object item) : base(position)
        {
            Item = item;
        }

        /// <summary>
        /// Returns true if <paramref name="item"/> is of type <typeparamref name="TItem"/>, false otherwise.
        /// </summary>
        public bool TryGetItem<TItem>(out TItem item) where TItem : class
        {
            // Also false when Item is null or of another type; item is then null.
            item = default(TItem);

            var itemAsTItem = Item as TItem;
            if (itemAsTItem != null)
            {
                item = itemAsTItem;
            }

            return item != null;
        }
    }
}
