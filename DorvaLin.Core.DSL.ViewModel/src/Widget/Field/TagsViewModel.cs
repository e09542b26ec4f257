/*
 * Container that hosts one tags field bound to the "TAGS" property and shows it only when the tag
 * feature for the current mode is available.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class TagsViewModel : ContainerViewModel<ITagSelectorWidgetDefinition>
    {
        private readonly IFeatureSet _featureSet;
        private readonly TagsFieldViewModel _tagsFieldViewModel;

        public string Caption => Definition?.Caption ?? string.Empty;
        
        public TagsViewModel(TagsFieldViewModel tagsFieldViewModel, IFeatureSet featureSet)
        {
            _featureSet = featureSet;
            _tagsFieldViewModel = tagsFieldViewModel;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Visibility follows user rights: read rights when reading, edit rights when editing.
            // No condition is added for other modes.
            if (Mode == Model.Form.FormState.Read)
            {
                VisibilityAggregator.AddConditionFunc(() => _featureSet.ReadTagsFeature.IsAvailable, false);
            }
            else if (Mode == Model.Form.FormState.Edit)
            {
                VisibilityAggregator.AddConditionFunc(() => _featureSet.EditTagsFeature.IsAvailable, false);
            }
            // Gives the child a field definition built here, referencing "TAGS", and this
            // container's OwnerForm, instead of one from the container's own definition.
            _tagsFieldViewModel.Initialize(new FieldWidgetDefinition { Ref = new Model.Widget.Property.FieldProperty("TAGS") }, OwnerForm);
            // The field's own caption is hidden; this container exposes Caption from its
            // definition, or an empty string when there is none.
            _tagsFieldViewModel.IsCaptionVisible = false;
            AddChild(_tagsFieldViewModel);
        }
    }
}
