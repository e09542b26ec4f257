/*
 * A view told about new root sizes; the size type parameter is contravariant.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Widget.View {
	public interface IRootAwareWidgetView<in TSize> {

		void OnRootSizeChanged(TSize newSize);
	}
}
