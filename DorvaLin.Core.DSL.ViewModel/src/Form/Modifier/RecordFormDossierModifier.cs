/*
 * Form modifier for record forms in read mode whose root widget is a container; it replaces inline
 * dossier lists with a dossier button. It collects the names of context items of type
 * DossierMassDataContextItem and removes the mass-data viewer widgets bound to one of those names.
 * It then adds a widget built from a DossierButtonDefinition to the root container at index -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    [FormModifier]
    public class RecordFormDossierModifier : IFormModifier
    {
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;

        public RecordFormDossierModifier(IWidgetViewModelFactory widgetViewModelFactory)
        {
            _widgetViewModelFactory = widgetViewModelFactory;
        }

        public void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Checking the root type here is what lets AddDossierButtonWidget cast RootWidget
            // without a type test.
            bool isSupportedForm = formViewModel.RootWidget is IContainerViewModel && formViewModel.IsRecordForm();

            if (isSupportedForm && formViewModel.Mode == FormState.Read)
            {
                RemoveDossierViewers(formViewModel);
                AddDossierButtonWidget(formViewModel);
            }
        }

        private void RemoveDossierViewers(IFormViewModel formViewModel)
        {
            // A form without a context keeps all its widgets, but the dossier button is still
            // added afterwards.
            if (formViewModel.Context == null)
            {
                return;
            }

            // A HashSet drops duplicate names and gives fast lookups in IsDossierViewer; null or
            // empty names are excluded.
            ICollection<string> dossierContextItemNames = new HashSet<string>(
                from contextItemPair in formViewModel.Context.GetContextItemsWithNamesOfType<DossierMassDataContextItem>()
                let contextItemName = contextItemPair.Key
                where !String.IsNullOrEmpty(contextItemName)
                select contextItemName);

            formViewModel.RemoveMatchingWidget(
                (IWidgetViewModel widget) => IsDossierViewer(widget, dossierContextItemNames)
            );
        }

        private bool IsDossierViewer(IWidgetViewModel widget, ICollection<string> dossierContextItemNames)
        {
            // Widgets whose definition is not an IMassDataViewerDefinition, or that have no data
            // source, give a null name and are kept.
            string dataSourceName = (widget.Definition as IMassDataViewerDefinition)?.DataSource?.ContextItemName;
            return !String.IsNullOrEmpty(dataSourceName) && dossierContextItemNames.Contains(dataSourceName);
        }

        private void AddDossierButtonWidget(IFormViewModel formViewModel)
        {
            var dossierDefinition = new DossierButtonDefinition();
            var widgetViewModel = _widgetViewModelFactory.CreateWidgetViewModel(dossierDefinition, formViewModel);
            // A null view model from the factory (the dossier button is not built here) means nothing is added.
            if (widgetViewModel == null)
            {
                return;
            }

            IContainerViewModel rootContainer = (IContainerViewModel) formViewModel.RootWidget;
            rootContainer.AddChild(widgetViewModel, -1);
        }
    }
}
