/*
 * Contract exposing one MapMode setting, a type from the list widget definitions namespace.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.List;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    public interface IMapHtmlFrameDefinition
    {
        #region Public Properties

        MapMode MapMode { get; set; }

        #endregion
    }

}
