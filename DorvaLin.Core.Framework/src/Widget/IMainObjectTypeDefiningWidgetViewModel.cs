/*
 * A view model that names its main object type.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Widget {
    public interface IMainObjectTypeDefiningWidgetViewModel {

        ObjectType MainObjectType { get; }
    }
}
