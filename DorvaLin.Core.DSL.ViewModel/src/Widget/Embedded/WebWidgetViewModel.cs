/*
 * View model for a web widget embedded in a form, built on the shared web app host base class. It
 * supplies definition-derived settings and resolves its content from the content repository by app
 * id, falling back to the owning form's id. After base initialization it registers extra user
 * contents for the widget. Widget state is created lazily on first access to State, and OnUnload
 * unloads it only if it was ever created. ValidateAsync runs metadata validation on the mapped
 * fields of the primary context item while the form is in edit mode.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    public class WebWidgetViewModel : WebAppHostViewModelBase<Model.Widget.Definition.Embedded.IWebWidgetDefinition>,
        Framework.Common.Validation.Data.IValidatableViewModel
    {
        private readonly DorvaLin.Core.Framework.WebApp.State.IWebAppStateFactory _webAppStateFactory;
        private readonly DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents.IWebWidgetUserContentRepository _webWidgetUserContentRepository;
        private readonly DorvaLin.Core.Framework.WebApp.Content.IWebAppContentRepository _webAppContentRepository;

        public WebWidgetViewModel(
            LorleRix.Backend.Session.IBackendSession backendSession,
            DorvaLin.Core.Framework.Common.Web.Security.IWebViewSecurityProvider webViewSecurityProvider,
            DorvaLin.Core.Framework.Common.Threading.IMainThreadDispatcher mainThreadDispatcher,
            DorvaLin.Core.Framework.WebApp.Api.IWebAppApiFactory webAppApiFactory,
            DorvaLin.Core.DSL.Model.IInAppDefinitionRepository inAppDefinitionRepository,
            LorleRix.Backend.Server.Feature.IServerFeatureSet serverFeatureSet,
            DorvaLin.Core.Base.Interface.DeviceInfo.IDeviceInfoProvider deviceInfoProvider,
            DorvaLin.Core.Framework.WebApp.Context.IWebAppContextFactory webAppContextFactory,
            DorvaLin.Core.Framework.Common.Web.Hosting.IWebHostingSessionFactory webHostingSessionFactory,
            DorvaLin.Core.Framework.WebApp.State.IWebAppStateFactory webAppStateFactory,
            DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents.IWebWidgetUserContentRepository webWidgetUserContentRepository,
            DorvaLin.Core.Framework.WebApp.Content.IWebAppContentRepository webAppContentRepository,
            DorvaLin.Core.Base.Setting.IApplicationStates applicationStates)
            : base(
                  backendSession,
                  webViewSecurityProvider,
                  mainThreadDispatcher,
                  webAppApiFactory,
                  inAppDefinitionRepository,
                  serverFeatureSet,
                  deviceInfoProvider,
                  webAppContextFactory,
                  webHostingSessionFactory,
                  applicationStates)
        {
            _webAppStateFactory = webAppStateFactory;
            _webWidgetUserContentRepository = webWidgetUserContentRepository;
            _webAppContentRepository = webAppContentRepository;

            // This must run in the constructor because State reads _stateLazy. The Lazy defers
            // CreateState, which reads Definition and OwnerForm, until State is first read.
            InitializeState();
        }

        protected override string? DefinitionProductKey
            => Definition?.ProductKey;

        protected override string? DefinitionHeight
            => Definition?.Height;

        /// <summary>
        /// A null definition or a null RestEnabled both give false.
        /// </summary>
        protected override bool DefinitionRestEnabled
            => Definition?.RestEnabled == true;

        public override string? InAppId
            => GetInAppId();

        string? GetInAppId()
        {
            var appId = Definition?.AppId;
            if(string.IsNullOrEmpty(appId))
            {
                // The result is null when neither the definition nor the owning form has an app
                // id.
                return OwnerForm?.InAppId;
            }

            return appId;
        }

        public override void Initialize()
        {
            base.Initialize();

            RegisterUserContents();
        }

        protected override Framework.WebApp.Content.IWebAppContent? GetContent()
        {
            var inAppId = Definition?.AppId;
            if(string.IsNullOrEmpty(inAppId))
            {
                // This repeats the GetInAppId fallback so the content key and the user-content key
                // use the same app id.
                inAppId = OwnerForm?.InAppId;
            }

            if(string.IsNullOrEmpty(inAppId))
            {
                return null;
            }

            var widgetId = Definition?.WidgetId;
            // If either id is missing, no content is returned.
            if(string.IsNullOrEmpty(widgetId))
            {
                return null;
            }

            // The key is the app id joined to the widget id with a dot; for app id "a" and widget
            // "w" the call is GetWidgetContent("a", "a.w").
            var webAppContent = _webAppContentRepository.GetWidgetContent(inAppId, inAppId + "." + widgetId);
            return webAppContent;
        }

        protected override System.Threading.Tasks.Task<string?> CreateDefinitionStartupUrlAsync(DorvaLin.Core.Framework.Context.IContext context)
        {
            // The startup URL is always "index.html", whatever the context.
            return System.Threading.Tasks.Task.FromResult<string?>("index.html");
        }

        /// <summary>
        /// Uses the same form fallback for the app id as GetContent, so the key built here matches
        /// the content key when the definition has no app id.
        /// </summary>
        private void RegisterUserContents()
        {
            // Definition is dereferenced without a null check, so it must be set by now. A null
            // app id gives ".widgetId", which the repository does not match.
            var webWidgetId = GetInAppId() + "." + Definition.WidgetId;

            foreach(var userContent in _webWidgetUserContentRepository.GetUserContents(webWidgetId))
            {
                RegisterUserContent(userContent);
            }
        }

        protected override DorvaLin.Core.Base.Resource.Color GetBackgroundColor()
        {
            // The widget always draws on a transparent background.
            return DorvaLin.Core.Base.Resource.Color.Transparent;
        }

        private Lazy<DorvaLin.Core.Framework.WebApp.State.IWebAppState> _stateLazy;

        public override DorvaLin.Core.Framework.WebApp.State.IWebAppState State => _stateLazy.Value;

        void InitializeState()
        {
            _stateLazy = new Lazy<DorvaLin.Core.Framework.WebApp.State.IWebAppState>(CreateState);
        }

        DorvaLin.Core.Framework.WebApp.State.IWebAppState CreateState()
        {
            // The state captures the definition, form, aggregators and context as they are at
            // first access to State.
            return _webAppStateFactory.CreateWebWidgetState(Definition, OwnerForm, ReadonlyAggregator, EnabledAggregator, this.Context);
        }

        void UnloadState()
        {
            // Unload does not force the state into existence just to unload it.
            if(!_stateLazy.IsValueCreated)
            {
                return;
            }
            _stateLazy.Value.Unload();
        }

        #region Validation

        public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Framework.Common.Validation.Data.ValidationIssue>> ValidateAsync()
        {
            // Outside edit mode, or when the definition has no state items, no validation runs and
            // the result is empty.
            if(OwnerForm?.Mode != Model.Form.FormState.Edit ||
                Definition?.State?.Items == null)
            {
                return System.Linq.Enumerable.Empty<Framework.Common.Validation.Data.ValidationIssue>();
            }

            // Only state value items whose value is a FieldProperty are kept; all other items are
            // dropped.
            var groups = Definition.State.Items
                .OfType<Model.Widget.Property.WebAppStateValueItemProperty>()
                .SelectByTry((Model.Widget.Property.WebAppStateValueItemProperty property, out Model.Widget.Property.FieldProperty field) => property.TryGetValue<Model.Widget.Property.FieldProperty>(out field)) // select with try
                .GroupBy(field => field.ContextItemName); // group fields by master mapping

            var validationIssues = new System.Collections.Generic.List<Framework.Common.Validation.Data.ValidationIssue>();

            foreach(var group in groups)
            {
                // try to get context item
                if(!TryGetContextItem(group.Key, out var contextItem) ||
                    contextItem.DataObject == null ||
                    !contextItem.DataObject.IsEditingObject)
                {
                    continue;
                }

                foreach(var item in group)
                {
                    // Uses the metadata (lightweight, script-free) validation for each mapped field, and the fields
                    // are checked one after another.
                    var issues = await contextItem.DataObject[item.Name].ValidateAsync(Framework.Data.Validation.CoreDataValidationType.Metadata);

                    // add issues
                    validationIssues.AddRange(issues);
                }
            }

            // All groups' issues come back in one list, which may be empty.
            return validationIssues;
        }

        #endregion

        public override void OnUnload()
        {
            // State is unloaded before the base class unloads.
            UnloadState();

            base.OnUnload();
        }

        bool TryGetContextItem(string? name, out Framework.Context.Item.IContextItemWithDataObject contextItem)
        {
            // The out value is set first so the early false return leaves it defined.
            contextItem = default;

            // A named group must match the form's primary name; with primary "Order", key "Order"
            // resolves to the primary item and key "Line" returns false. An empty name, or a
            // context without a primary name, falls through to the primary item.
            if(!string.IsNullOrEmpty(name) &&
                OwnerForm.Context.TryGetPrimaryName(out var primaryName) &&
                !name.Equals(primaryName))
            {
                return false;
            }

            // Every path that succeeds returns the primary context item, never a different named
            // item.
            return OwnerForm.Context.TryGetPrimary(out contextItem);
        }
    }
}
