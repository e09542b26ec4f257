/*
 * Stores the intent, form parameters, context item, title and event handlers given to the
 * constructor and hands them all to the configurator in Configure. Two name constants tie the
 * parts together: the context item is registered under one, which the list reads its data from,
 * and the search field points at the list by the other. The form creation and unloading callbacks
 * do nothing.
 */
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Form.Events;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    /// <summary>
    /// The link search screen built in code, for a target type whose search comes from a context item
    /// rather than from a link search intent: a search field over the list of records that may be linked.
    /// Picking an entry applies it ("dorvalin.internal.Apply"); the dismissing handler hands the choice on.
    /// </summary>
    public class LinkSearchCustomFormContent : ICustomFormContent
    {
        /// <summary>
        /// Must match the name given to MassDataContextItemProperty below, or the list finds no
        /// data source.
        /// </summary>
        private const string ContextItemName = "linkSearchMD";
        /// <summary>
        /// Used both as the list's Name and as the search field's TargetViewer, so typing in the
        /// field filters this list; the two must stay equal.
        /// </summary>
        private const string ListName = "linkSearchResults";

        private readonly IntentDefinition _intentDefinition;
        private readonly LinkSearchFormParameters _formParameters;
        private readonly IMassDataContextItemWithSearch _contextItem;
        private readonly string _title;
        private readonly FormEventHandler<FormLoadingEvent> _loadingEventHandler;
        private readonly FormEventHandler<FormDismissingEvent> _dismissingEventHandler;

        /// <summary>
        /// Only loadingEventHandler may be null; it is checked before use, while the dismissing
        /// handler is always registered.
        /// </summary>
        public LinkSearchCustomFormContent(IntentDefinition intentDefinition, LinkSearchFormParameters formParameters, IMassDataContextItemWithSearch contextItem,
            string title, FormEventHandler<FormLoadingEvent> loadingEventHandler, FormEventHandler<FormDismissingEvent> dismissingEventHandler)
        {
            _intentDefinition = intentDefinition;
            _formParameters = formParameters;
            _contextItem = contextItem;
            _title = title;
            _loadingEventHandler = loadingEventHandler;
            _dismissingEventHandler = dismissingEventHandler;
        }

        public void Configure(ICustomFormConfigurator configurator)
        {
            // The title is passed twice, as a TitleFormParameter and as the form title.
            configurator
                .WithIntentDefinition(_intentDefinition)
                .WithFormParameter(_formParameters)
                .WithFormParameter(new TitleFormParameter(_title))
                .WithTitle(_title)
                .WithPrimaryContextItem(ContextItemName, _contextItem)
                .WithEventHandler(_dismissingEventHandler);

            // Without a query to apply the list loads unfiltered.
            if (_loadingEventHandler != null)
            {
                configurator.WithEventHandler(_loadingEventHandler);
            }

            // The nested lambdas run inside the layout call, so the search field and then the list
            // become its children in that order, field on top.
            configurator.WithRootWidget(() => configurator.AddVerticalLayoutWidget(
                () => configurator.AddWidget(new SearchFieldWidgetDefinition
                {
                    TargetViewer = ListName
                }),
                () => configurator.AddWidget(new EmbeddedListDefinition
                {
                    Name = ListName,
                    DataSource = new MassDataContextItemProperty(ContextItemName),
                    EntryAction = new CommandProperty("dorvalin.internal.Apply")
                })));
        }

        /// <summary>
        /// No work is needed once the form exists.
        /// </summary>
        public void OnFormCreated(ICustomForm customForm)
        {
        }

        public void OnFormUnloading()
        {
        }
    }
}
