using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    /// <summary>
    /// Creates an <see cref="ParentsListItemViewModelBase" /> out of a know parent (to show on a detail-form),  <see cref="ObjectType" /> (to show on new form) or an
    /// <see cref="RelationLinkQueryDefinition" /> transporting an unknown parent (which can require loading of an Select-File).
    /// </summary>
    public interface IParentsListItemViewModelFactory
    {
        /// <summary>
        /// Creates an Detail-Parents-List-Item-Viewmodel from an known parent
        /// </summary>
        /// <param name="primaryLinkParent">The known parent of this view</param>
        /// <param name="removeLinkItemCommand">The command the remove-button is executing</param>
        ParentsListItemViewModelBase CreateItemViewModel(ICorePrimaryLinkParent primaryLinkParent,
                                                         SimpleCommand<ICorePrimaryLinkParent> removeLinkItemCommand);
        /// <summary>
        /// Creates an New-Parents-List-Item-ViewModel from an known <see cref="ObjectType" /> or a required/not required mode.
        /// </summary>
        /// <param name="objectType">Known after the previous form / context-connecting (one layer).</param>
        /// <param name="isMandatory">Is an link to this parent <see cref="ObjectType" /> required?</param>
        ParentsListItemViewModelBase CreateItemViewModel(ObjectType objectType, bool isMandatory);
    }
}
