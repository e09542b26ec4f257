/*
 * Drives a parents list over the project management hierarchy, with indentation on. It adds three
 * things to the base list: search filters for address, project and task parents taken from the
 * owner form's context items, a scriptable mandatory mode, and quick-editing clones. ApplyContext
 * binds a script evaluator to MandatoryMode, and each assignment re-runs UpdateMandatoryStates.
 * IsParentDefinitionMandatory then ORs the mode's type mapping onto the base rule. Until
 * ApplyContext has delivered a value, the mode is null and marks nothing; OnUnload releases the
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Parents;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity.Query;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Base.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public class PrimaryLinkedParentsListViewModel : ParentsListViewModelBase
    {
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;

        /// <summary>
        /// Created in ApplyContext and disposed and cleared in OnUnload, so it is null before the
        /// first ApplyContext and after unload.
        /// </summary>
        private ValueEvaluatorPropertyChain _mandatoryModePropertyChain;
        /// <summary>
        /// Null until the evaluator chain assigns a value; a null mode adds no mandatory parent
        /// types.
        /// </summary>
        private PrimaryLinkedParentsMandatoryMode? _mandatoryMode;

        #region Definition

        /// <summary>
        /// Null when the base definition is of another type. The caption, editable and clone
        /// members guard against that with null-conditional access.
        /// </summary>
        private IPrimaryLinkedParentsListDefinition Definition => BaseDefinition as IPrimaryLinkedParentsListDefinition;

        #endregion

        #region HierarchyProvider Stuff

        /// <summary>
        /// The hierarchy id always comes from the special hierarchy provider, not from the widget
        /// definition.
        /// </summary>
        protected override string HierarchyId => _specialHierarchyProvider.ProjectManagementHierarchyId;

        protected override bool IndentingEnabled => true;

        /// <summary>
        /// Without a definition of this type, the caption is empty and the list is not editable.
        /// </summary>
        protected override string DefinitionCaption => Definition?.Caption ?? string.Empty;

        protected override bool DefinitionEditable => Definition?.Editable ?? false;

        #endregion

        #region Execution

        /// <summary>
        /// The setter does not compare old and new values, so every assignment, including each one
        /// from the evaluator chain, recomputes the mandatory states.
        /// </summary>
        private PrimaryLinkedParentsMandatoryMode? MandatoryMode
        {
            get => _mandatoryMode;
            set
            {
                _mandatoryMode = value;
                UpdateMandatoryStates();
            }
        }

        #endregion

        #region Construction

        public PrimaryLinkedParentsListViewModel(IDeviceInfoProvider deviceInfoProvider,
                                                 IParentsHierarchyAccessorFactory parentsHierarchyAccessorFactory,
                                                 IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                                 IImageProviders imageProviders,
                                                 IDataObjectRepository dataObjectRepository,
                                                 INavigationHelper navigationHelper,
                                                 IRadialMenuViewModelFactory radialMenuViewModelFactory,
                                                 IWindowManager windowManager,
                                                 ICoreDataObjectFactory coreDataObjectFactory,
                                                 IParentSearchNavigationFactory parentSearchNavigationFactory,
                                                 INavigationService navigationService,
                                                 IContextFactory contextFactory,
                                                 IContextItemFactory contextItemFactory,
                                                 IPopupViewModelFactory popupViewModelFactory,
                                                 IFeatureSet featureSet,
                                                 IMainThreadDispatcher mainThreadDispatcher,
                                                 ISpecialHierarchyProvider specialHierarchyProvider,
                                                 IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(
                deviceInfoProvider,
                parentsHierarchyAccessorFactory,
                objectTypeDefinitionRepository,
                imageProviders,
                dataObjectRepository,
                navigationHelper,
                radialMenuViewModelFactory,
                windowManager,
                coreDataObjectFactory,
                parentSearchNavigationFactory,
                navigationService,
                contextFactory,
                contextItemFactory,
                popupViewModelFactory,
                featureSet,
                mainThreadDispatcher
            )
        {
            _specialHierarchyProvider = specialHierarchyProvider;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
        }

        #endregion

        #region Search

        /// <summary>
        /// Chooses the filter by the parent's object type name. Address, project and task each use
        /// their own SearchFilter property. A missing definition or object type, or any other type
        /// name, yields null, so no extra query is applied.
        /// </summary>
        protected override Query GetParentSearchQuery(ICoreHierarchicalParentDefinition parentDefinition)
        {
            if (parentDefinition?.ObjectType == null) return null;

            if (parentDefinition.ObjectType.Name == ObjectTypeNames.Address)
            {
                return GetQueryFromContextItem(Definition.SearchFilterAddress);
            }

            if (parentDefinition.ObjectType.Name == ObjectTypeNames.Project)
            {
                return GetQueryFromContextItem(Definition.SearchFilterProject);
            }

            if (parentDefinition.ObjectType.Name == ObjectTypeNames.Task)
            {
                return GetQueryFromContextItem(Definition.SearchFilterTask);
            }

            return null;
        }

        /// <summary>
        /// Looks up the context item named by the property in the owner form's context. The query
        /// is returned only if that item implements IMassDataContextItemWithQuery. An empty name, a
        /// missing form or context, or a lookup that fails all give null.
        /// </summary>
        private Query GetQueryFromContextItem(MassDataContextItemProperty massDataProperty)
        {
            var itemName = massDataProperty?.ContextItemName;
            if (string.IsNullOrEmpty(itemName)) return null;

            if (OwnerForm?.Context != null &&
                OwnerForm.Context.TryGet<IMassDataContextItemWithQuery>(
                    itemName,
                    out var contextItem))
            {
                return contextItem.Query;
            }

            return null;
        }

        /// <summary>
        /// This is an iterator, so lookups happen only when the result is enumerated. It yields
        /// entries in the order address, project, task, one for each filter whose named item exists
        /// in the form context. With no owner form it yields nothing.
        /// </summary>
        protected override IEnumerable<ContextEntry> CreateAdditionalContextEntriesForQuickEditing()
        {
            if (OwnerForm != null)
            {
                if (TryCreateContextEntry(Definition.SearchFilterAddress, out var contextEntryAddress))
                {
                    yield return contextEntryAddress;
                }

                if (TryCreateContextEntry(Definition.SearchFilterProject, out var contextEntryProject))
                {
                    yield return contextEntryProject;
                }

                if (TryCreateContextEntry(Definition.SearchFilterTask, out var contextEntryTask))
                {
                    yield return contextEntryTask;
                }
            }
        }

        /// <summary>
        /// The entry is left null and false is returned when the property is null or no context
        /// item carries its name. On success the entry pairs that name with the found item.
        /// </summary>
        private bool TryCreateContextEntry(
            MassDataContextItemProperty property,
            out ContextEntry entry)
        {
            entry = null;
            if (property == null) return false;

            if (OwnerForm.Context.TryGet<IContextItem>(property.ContextItemName, out var contextItem))
            {
                entry = new ContextEntry(property.ContextItemName, contextItem);
            }

            return entry != null;
        }
        #endregion

        #region Quick Editing
        /// <summary>
        /// The clone carries the mandatory mode and the three search filters; the caption and
        /// editable flag are not copied into it.
        /// </summary>
        protected override IBaseWidgetDefinition CloneDefinitionForQuickEditing()
        {
            return new PrimaryLinkedParentsListDefinition()
            {
                MandatoryMode = Definition?.MandatoryMode,
                SearchFilterAddress = Definition?.SearchFilterAddress,
                SearchFilterProject = Definition?.SearchFilterProject,
                SearchFilterTask = Definition?.SearchFilterTask
            };
        }

        /// <summary>
        /// Builds a new instance over the same services, including the two this class adds. Runtime
        /// state such as MandatoryMode and the property chain is not carried over.
        /// </summary>
        protected override ParentsListViewModelBase CloneWidgetForQuickEditing()
        {
            return new PrimaryLinkedParentsListViewModel(DeviceInfoProvider,
                ParentsHierarchyAccessorFactory,
                ObjectTypeDefinitionRepository,
                ImageProviders,
                DataObjectRepository,
                NavigationHelper,
                RadialMenuViewModelFactory,
                WindowManager,
                CoreDataObjectFactory,
                ParentSearchNavigationFactory,
                NavigationService,
                ContextFactory,
                ContextItemFactory,
                PopupViewModelFactory,
                FeatureSet,
                MainThreadDispatcher,
                _specialHierarchyProvider,
                _scriptEvaluatorFactory);
        }

        #endregion


        /// <summary>
        /// The base context is applied first, then the evaluator for the definition's MandatoryMode
        /// script is bound to the MandatoryMode property through the main-thread dispatcher. Each
        /// value it assigns goes through the setter and so refreshes mandatory states. The script
        /// context is read through a lambda at evaluation time, so it reflects whatever OwnerForm
        /// is current then.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            _mandatoryModePropertyChain = await ValueEvaluatorPropertyChainBuilder
                                                .Create(MainThreadDispatcher)
                                                .For<PrimaryLinkedParentsListViewModel, PrimaryLinkedParentsMandatoryMode?>(
                                                    this,
                                                    viewModel => viewModel.MandatoryMode)
                                                .To(
                                                    _scriptEvaluatorFactory.CreateForScriptableProperty(
                                                        new ScriptContextProvider(() => OwnerForm?.ScriptContext), 
                                                        Definition?.MandatoryMode),
                                                    true
                                                ).ApplyAsync(); 
        }

        /// <summary>
        /// A parent is mandatory if either the base rule says so or the widget mode covers its
        /// object type. For example, with mode Address an address parent is mandatory even when the
        /// base returns false.
        /// </summary>
        protected override bool IsParentDefinitionMandatory(ICoreHierarchicalParentDefinition parentDefinition)
        {
            return base.IsParentDefinitionMandatory(parentDefinition) ||
                   IsMandatoryByWidgetMandatoryMode(parentDefinition.ObjectType.Name);
        }

        /// <summary>
        /// Maps the mode to parent types: All marks every type. Combined modes mark two types, for
        /// example ProjectTask marks project and task, not address. A null or unknown mode marks
        /// nothing.
        /// </summary>
        private bool IsMandatoryByWidgetMandatoryMode(ObjectTypeName parentObjectTypeName)
        {
            // Before the chain has delivered a value the mode is null, and no type is made
            // mandatory by mode.
            if (MandatoryMode is null) return false;

            switch (MandatoryMode)
            {
                case PrimaryLinkedParentsMandatoryMode.None:
                    return false;
                case PrimaryLinkedParentsMandatoryMode.All:
                    return true;
                case PrimaryLinkedParentsMandatoryMode.Address:
                    return parentObjectTypeName == ObjectTypeNames.Address;
                case PrimaryLinkedParentsMandatoryMode.Project:
                    return parentObjectTypeName == ObjectTypeNames.Project;
                case PrimaryLinkedParentsMandatoryMode.Task:
                    return parentObjectTypeName == ObjectTypeNames.Task;
                case PrimaryLinkedParentsMandatoryMode.AddressProject:
                    return parentObjectTypeName == ObjectTypeNames.Address ||
                           parentObjectTypeName == ObjectTypeNames.Project;
                case PrimaryLinkedParentsMandatoryMode.ProjectTask:
                    return parentObjectTypeName == ObjectTypeNames.Project ||
                           parentObjectTypeName == ObjectTypeNames.Task;
                default:
                    return false;
            }
        }

        public override void OnUnload()
        {
            // The binding is released before the base unload runs, and the field is cleared so a
            // second unload skips it.
            _mandatoryModePropertyChain?.Dispose();
            _mandatoryModePropertyChain = null;

            base.OnUnload();
        }
    }
}
