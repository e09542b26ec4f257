/*
 * Builds navigation requests that open a link search from a source form. The three overloads
 * differ only in how the target is described. Each one takes a flag for whether creating a new
 * target is allowed and a callback that receives the search form's ModalFormResult.
 */
using LorleRix.DomainEntity;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ILinkSearchNavigationRequestFactory
    {
        /// <summary>
        /// The target is given only by its object type.
        /// </summary>
        NavigationRequest Create(IFormViewModel sourceForm,
                                 ObjectType sourceObjectType,
                                 ObjectType targetObjectType,
                                 bool allowCreate,
                                 System.Func<ModalFormResult, Task> linkSearchCallback);

        /// <summary>
        /// Also names the source field the link belongs to.
        /// </summary>
        NavigationRequest Create(IFormViewModel sourceForm,
                                 ObjectType sourceObjectType,
                                 FieldName sourceLinkFieldName,
                                 ObjectType targetObjectType,
                                 bool allowCreate,
                                 System.Func<ModalFormResult, Task> linkSearchCallback);

        /// <summary>
        /// The target is described by an IntentProperty instead of an object type.
        /// </summary>
        NavigationRequest Create(IFormViewModel sourceForm,
                                 ObjectType sourceObjectType,
                                 IntentProperty intentProperty,
                                 bool allowCreate,
                                 System.Func<ModalFormResult, Task> linkSearchCallback);
    }
}
