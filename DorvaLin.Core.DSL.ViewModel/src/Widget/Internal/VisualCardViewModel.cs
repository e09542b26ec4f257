/*
 * Card container whose caption, when it is not already set, comes from the translation value of
 * its definition's caption.
 */
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    [UseAssociatedViewForAllSubclassesOf(typeof(VisualCardViewModel))]
    public class VisualCardViewModel : ContainerViewModel<IBaseWidgetDefinition>
    {
        #region Properties

        public virtual string Caption { get; set; }

        #endregion

        #region Initializer

        public override void Initialize()
        {
            // A caption that is already set is kept. A definition that is not captioned leaves
            // Caption null.
            if (string.IsNullOrWhiteSpace(Caption))
            {
                var captionedItemDefinition = BaseDefinition as ICaptionedItemDefinition;
                Caption = captionedItemDefinition?.Caption?.TranslationValue;
            }
        }

        #endregion
    }
}
