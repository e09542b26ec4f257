/*
 * Turns an activation link into a call on a pluggable handler chosen by the link's call type, and
 * offers a browser fallback when no handler accepts it. TryDecomposeUri splits a URI into call
 * type, path parts, query parameters and an optional "original-url". RequiresSession uses that
 * split to read the flag on the handler's attribute, while HandleCall passes HandleAsync to the
 * cross dispatcher without awaiting it. HandleAsync resolves the handler type through its
 * attribute id, creates it through the factory and awaits it. An
 * UnrecognizedActivationLinkException leads to a browser prompt; any other exception is logged and
 * shown in an error dialog.
 */
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation
{
    public class LinkActivationService : ILinkActivationService
    {
        #region Constants

        /// <summary>
        /// Matches optional leading slashes, an optional '#' and '!', a word-character call type,
        /// an optional '/'-prefixed parts section that stops before '?', and an optional query. For
        /// example, "!app/foo?x=1" gives type "app", parts "foo" and params "x=1". A call type
        /// containing a character such as '-' makes the whole match fail.
        /// </summary>
        private static readonly Regex CallRegex = new Regex(@"^\/*\#?\!?(?'type'\w*)(?:\/(?'parts'[^?]*))?(?:\?(?'params'.*))?$");

        #endregion

        #region Properties

        private readonly IAppConstructTypeResolver _appConstructTypeResolver;

        private readonly IAppConstructFactory _appConstructFactory;

        private readonly IDialogManager _dialogManager;

        private readonly ICrossDispatcher _crossDispatcher;

        private readonly ISystemServices _systemServices;

        internal ILogger Logger = LogManager.Get<LinkActivationService>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkActivationService"/> class.
        /// </summary>
        public LinkActivationService(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory, IDialogManager dialogManager, ICrossDispatcher crossDispatcher, ISystemServices systemServices)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
            _dialogManager = dialogManager;
            _crossDispatcher = crossDispatcher;
            _systemServices = systemServices;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false for an unparsable link, an empty call type, or a call type with no
        /// registered handler attribute. Only the flag on a found attribute can make the result
        /// true.
        /// </summary>
        public bool RequiresSession(Uri uri)
        {
            if (!TryDecomposeUri(uri, out string callType, out _, out _, out _))
            {
                return false;
            }

            return !string.IsNullOrEmpty(callType) &&
                _appConstructTypeResolver.TryGetAppConstructAttributeWithId(callType, out LinkActivationHandlerAttribute attribute) &&
                attribute.RequiresSession;
        }

        public void HandleCall(Uri uri)
        {
            // HandleAsync is handed to ExecuteAndForget rather than awaited here, so its failures
            // are reported only through HandleAsync's own logging and dialogs.
            _crossDispatcher.ExecuteAndForget(() => HandleAsync(uri));
        }

        internal async Task HandleAsync(Uri uri)
        {
            if (!TryDecomposeUri(uri, out string callType, out IReadOnlyCollection<string> parts, out IReadOnlyDictionary<string, string> parameters, out Uri originalUri))
            {
                Logger.Error($"Failed parsing activation link: \"{uri?.AbsoluteUri}\".");
                return;
            }

            // An empty call type, such as a link made only of slashes, is ignored silently rather
            // than logged.
            if (string.IsNullOrEmpty(callType))
            {
                return;
            }

            try
            {
                // A call type with no registered handler, or one the factory cannot create, is
                // treated the same as a handler that rejects the link.
                if (!TryCreateHandler(callType, out ILinkActivationHandler handler))
                {
                    throw new UnrecognizedActivationLinkException();
                }

                await handler.HandleCallAsync(parts, parameters);
            }
            catch (Exception e)
            {
                if (e is UnrecognizedActivationLinkException) //if call is unrecognized try to open the link in the browser anyway
                {
                    Logger.Error($"Unrecognized activation link: \"{uri?.AbsoluteUri}\"", e);

                    // A web link is offered as it stands. Any other scheme falls back to the
                    // "original-url" parameter, and without that parameter the failure is only
                    // logged.
                    if (IsWebLink(uri))
                    {
                        ShowOpenInBrowserDialog(uri);
                    }
                    else if (originalUri != null)
                    {
                        ShowOpenInBrowserDialog(originalUri);
                    }
                }
                else
                {
                    DisplayError($"Opening activation link \"{uri.AbsoluteUri}\" failed.", e);
                }
            }
        }

        private bool TryDecomposeUri(Uri uri, out string callType, out IReadOnlyCollection<string> parts, out IReadOnlyDictionary<string, string> parameters, out Uri originalUri)
        {
            callType = null;
            parts = null;
            parameters = null;
            originalUri = null;

            if (uri == null)
            {
                return false;
            }

            string url;

            if (IsWebLink(uri))
            {
                // A web link carries its call only in the fragment. One without a fragment fails
                // decomposition, so HandleAsync logs a parse failure and offers no browser prompt.
                if (string.IsNullOrEmpty(uri.Fragment))
                {
                    return false;
                }
                url = uri.GetComponents(UriComponents.Fragment, UriFormat.UriEscaped);
            }
            else
            {
                // For other schemes the host acts as the call type. For example, host "app" and
                // path "/foo" become "app/foo".
                url = uri.Host + uri.PathAndQuery;
            }

            Match match = CallRegex.Match(url);

            if (!match.Success)
            {
                return false;
            }

            callType = DecomposeCallType(match.Groups["type"]);
            parts = DecomposeParts(match.Groups["parts"]);
            parameters = DecomposeParameters(match.Groups["params"].Value, out originalUri);
            return true;
        }

        private bool IsWebLink(Uri uri)
        {
            return uri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase) || uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);
        }

        private string DecomposeCallType(Group typeGroup)
        {
            return Unescape(typeGroup?.Value ?? string.Empty);
        }

        private string[] DecomposeParts(Group partsGroup)
        {
            // Empty segments from repeated or trailing slashes are dropped, so "a//b/" yields
            // ["a","b"]. Each segment is unescaped only after splitting, so an encoded "%2F" stays
            // inside its segment.
            return partsGroup.Value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Unescape).ToArray();
        }

        private IReadOnlyDictionary<string, string> DecomposeParameters(string queryString, out Uri originalUri)
        {
            originalUri = null;
            var parameters = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> parameter in ParseQueryParams(queryString))
            {
                // The key is compared case-sensitively. An unparsable or relative value leaves
                // originalUri null, and if the key repeats, the last occurrence decides. The pair
                // never reaches the returned dictionary.
                if ("original-url".Equals(parameter.Key))
                {
                    if (!Uri.TryCreate(parameter.Value, UriKind.Absolute, out originalUri))
                    {
                        originalUri = null;
                    }
                }
                else
                {
                    parameters[parameter.Key] = parameter.Value;
                }
            }

            return parameters;
        }

        private IEnumerable<KeyValuePair<string, string>> ParseQueryParams(string queryString)
        {
            // Empty pairs such as those from "&&" are dropped, and an empty query yields no pairs
            // at all.
            string[] queryParams = queryString.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string queryParam in queryParams)
            {
                string[] queryParamDetails = queryParam.Split(new[] { '=' });

                if (queryParamDetails.Length < 1)
                {
                    continue;
                }

                string key = Unescape(queryParamDetails[0]);

                // The key is unescaped before this check, so a pair like "=x" is skipped.
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                // A bare "key" yields an empty value, and "key=value" yields the unescaped value.
                switch (queryParamDetails.Length)
                {
                    case 1:
                        yield return new KeyValuePair<string, string>(key, string.Empty);
                        break;
                    case 2:
                        string parameterValue = Unescape(queryParamDetails[1]);
                        yield return new KeyValuePair<string, string>(key, parameterValue);
                        break;
                }
            }
        }

        private string Unescape(string escapedString)
        {
            try
            {
                // Plus signs become spaces before percent-decoding, so an encoded "%2B" keeps its
                // plus sign. If unescaping throws, the input is returned unchanged.
                return Uri.UnescapeDataString(escapedString.Replace("+", " "));
            }
            catch (Exception)
            {
                return escapedString;
            }
        }

        private bool TryCreateHandler(string handlerType, out ILinkActivationHandler handler)
        {
            handler = null;

            if (string.IsNullOrEmpty(handlerType))
            {
                return false;
            }

            // The call type is matched against the id given to LinkActivationHandlerAttribute, so
            // "app" resolves to OpenAppLinkActivationHandler.
            if (!_appConstructTypeResolver.TryGetAppConstructTypeWithId<LinkActivationHandlerAttribute>(handlerType, out Type type))
            {
                return false;
            }

            handler = _appConstructFactory.Create<ILinkActivationHandler>(type);
            return handler != null;
        }

        private void ShowOpenInBrowserDialog(Uri uri)
        {
            DialogViewModel dialog = DialogBuilder
                .CreateDialog(Strings.DialogHintTitle, Strings.ActivationLinkOpenInBrowserMessage)
                .WithPositiveAction(Strings.DialogYesButtonText, () =>
                {
                    // This runs only when the user picks the positive action. The flag is appended
                    // to any existing query after '&', or becomes the whole query when there is
                    // none.
                    string additionalQuery = "suppress-app-banner";
                    UriBuilder builder = new UriBuilder(uri);
                    builder.Query = string.IsNullOrEmpty(builder.Query) ? additionalQuery : builder.Query + "&" + additionalQuery;
                    _systemServices.OpenUri(builder.Uri);
                })
                .WithNegativeAction(Strings.DialogNoButtonText)
                .Build();

            _dialogManager.ShowDialog(dialog);
        }

        private void DisplayError(string logMessage, Exception exception = null)
        {
            if (exception != null)
            {
                Logger.Error(logMessage, exception);
            }
            else
            {
                Logger.Error(logMessage);
            }

            // Only a LinkActivationHandlerException supplies text for the user. Any other
            // exception, or one with empty text, shows the generic unknown-error message, while
            // the full exception is still logged.
            string message = (exception as LinkActivationHandlerException)?.ErrorMessageToDisplay;
            if (string.IsNullOrEmpty(message))
            {
                message = Strings.ErrorMessageUnknownError;
            }

            _dialogManager.ShowDialog(Strings.ErrorTitle, message);
        }

        #endregion
    }
}
