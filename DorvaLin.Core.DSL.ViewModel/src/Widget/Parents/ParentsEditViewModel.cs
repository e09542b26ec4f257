/*
 * Edit-mode parents widget view model that adds two checks to its base class: it stays hidden
 * unless a network connection exists or offline editing is enabled, and it reports an error when a
 * mandatory entry is left empty.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Validation.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public class ParentsEditViewModel : ParentsViewModelBase, IValidatableViewModel, IViewModelWithVisibility
    {
        public ParentsEditViewModel(IFeatureSet featureSet, ParentsListEditViewModel parentsListViewModel
            , IObjectTypeDefinitionRepository objectTypeDefinitionRepository
            , IDeviceInfoProvider deviceInfoProvider)
            : base(featureSet, parentsListViewModel, objectTypeDefinitionRepository, deviceInfoProvider)
        {
        }

        protected override bool GetVisibleState()
        {
            // Both conditions must hold, so a widget the base hides stays hidden; offline with the
            // offline-edit feature off also hides it.
            return base.GetVisibleState() && (DeviceInfoProvider.NetworkConnectionAvailable || FeatureSet.PrimaryLinkWidgetOfflineEdit.IsAvailable);
        }

        public IEnumerable<ValidationIssue> Validate()
        {
            // Being an iterator, this runs only when enumerated and yields at most one issue,
            // however many empty mandatory items there are.
            if (FeatureSet.MandatoryPrimaryLinks.IsAvailable && Items.Any(item => item is EmptyParentsListItemViewModel && item.IsMandatory))
            {
                yield return new ValidationIssue(Caption, ValidationIssueLevel.Error, Strings.SublabelForSkippedMandatoryField);
            }
        }
    }
}
