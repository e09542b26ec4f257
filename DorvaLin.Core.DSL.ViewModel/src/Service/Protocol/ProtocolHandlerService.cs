/*
 * Parses protocol call strings and dispatches each one to a handler class found by its
 * ProtocolHandlerAttribute id. HandleCall hands the work to the task executor without waiting.
 * HandleAsync splits the call with a regular expression into a type, slash-separated parts and
 * query parameters, then creates the matching handler and awaits it. A call can also be parked
 * with RegisterDeferredCall and run later by HandleDeferredCalls. Parsing and lookup failures are
 * only logged, while exceptions thrown by a handler are logged and shown in an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Service.Protocol {
    public class ProtocolHandlerService : IProtocolHandlerService {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly IDialogManager _dialogManager;
        private readonly ITaskExecutor _taskExecutor;

        /// <summary>
        /// Holds at most one pending call; registering again replaces the earlier one.
        /// </summary>
        private string _deferredProtocolCall;

        /// <summary>
        /// Internal and assignable, so code in the same assembly can swap the logger.
        /// </summary>
        internal ILogger Logger = LogManager.Get<ProtocolHandlerService>();

        public ProtocolHandlerService(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory,
        IDialogManager dialogManager, ITaskExecutor taskExecutor) {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
            _dialogManager = dialogManager;
            _taskExecutor = taskExecutor;
        }

        public void HandleCall(string protocolCall) {
            // Returns at once; the call is handled on the executor, and the caller gets no task to
            // await.
            _taskExecutor.Forget(() => HandleAsync(protocolCall));
        }

        public void RegisterDeferredCall(string protocolCall) {
            _deferredProtocolCall = protocolCall;
        }

        public void HandleDeferredCalls() {
            if (string.IsNullOrEmpty(_deferredProtocolCall)) {
                return;
            }

            // The field is cleared before dispatching so the stored call is handed over only once,
            // even if HandleDeferredCalls runs again.
            var oldValue = _deferredProtocolCall;
            _deferredProtocolCall = null;

            HandleCall(oldValue);
        }

        internal async Task HandleAsync(string protocolCall) {
            if (!TryDecomposeProtocolCall(protocolCall, out var protocolCallType, out var parts, out var parameters)) {
                LogError($"Failed parsing protocol call \"{protocolCall}\".");
                return;
            }

            // A call with no type, such as "" or "/?a=1", is ignored without logging.
            if (string.IsNullOrEmpty(protocolCallType)) {
                return;
            }

            if (!TryCreateProtocolHandler(protocolCallType, out var handler)) {
                LogError($"Protocol handler for \"{protocolCallType}\" was not found.");
                return;
            }

            try {
                await handler.HandleCallAsync(parts, parameters);
            }
            catch (Exception e) {
                DisplayError($"Protocol call \"{protocolCall}\" failed.", e);
            }
        }

        /// <summary>
        /// Skips leading slashes and an optional "#!", takes a word-character type, then an
        /// optional "/parts" up to the first '?' and an optional "?params". Example:
        /// "//#!type/Account/ab?x=1&amp;y" gives type "type", parts "Account/ab" and params
        /// "x=1&amp;y". A type followed by any other character, as in "a-b", makes the match fail.
        /// </summary>
        private static readonly Regex ProtocolCallRegex =
            new Regex(@"^\/*(?:\#\!)?(?'type'\w*)(?:\/(?'parts'[^?]*))?(?:\?(?'params'.*))?$");

        private bool TryDecomposeProtocolCall(string protocolCall, out string protocolCallType,
            out IReadOnlyCollection<string> parts, out IReadOnlyDictionary<string, string> parameters) {
            protocolCallType = null;
            parts = null;
            parameters = null;

            var match = ProtocolCallRegex.Match(protocolCall);
            if (!match.Success) {
                return false;
            }

            // A group that did not match has an empty Value, so missing parts or params yield
            // empty collections, not null.
            protocolCallType = DecomposeCallType(match.Groups["type"]);
            parts = DecomposeParts(match.Groups["parts"]);
            parameters = DecomposeParameters(match.Groups["params"]);
            return true;
        }

        private string DecomposeCallType(Group typeGroup) {
            return Unescape(typeGroup?.Value ?? string.Empty);
        }

        private string[] DecomposeParts(Group partsGroup) {
            // Empty segments are dropped, so "a//b/" gives ["a", "b"]. Each segment is unescaped
            // after splitting, so an escaped %2F stays inside its own segment.
            return partsGroup.Value
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Unescape)
                .ToArray();
        }

        private IReadOnlyDictionary<string, string> DecomposeParameters(Group parametersGroup) {
            var dictionary = new Dictionary<string, string>();

            var parameterStrings = parametersGroup.Value.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var parameter in parameterStrings) {
                // "k" maps k to "", "k=v" maps k to "v", and "k=v=w" splits into three pieces and
                // is skipped. A repeated key keeps its last value, and a key that is empty after
                // unescaping is skipped.
                var split = parameter.Split('=');

                if (split.Length < 1) {
                    continue;
                }

                var key = Unescape(split[0]);
                if (string.IsNullOrEmpty(key)) {
                    continue;
                }

                if (split.Length == 1) {
                    dictionary[key] = string.Empty;
                }
                else if (split.Length == 2) {
                    var value = Unescape(split[1]);
                    dictionary[key] = value;
                }
            }

            return dictionary;
        }

        private string Unescape(string escapedString) {
            try {
                // Decodes percent escapes such as %20. If decoding throws, the raw text is kept,
                // so one bad segment does not fail the whole call.
                return Uri.UnescapeDataString(escapedString);
            }
            catch (Exception) {
                return escapedString;
            }
        }

        private bool TryCreateProtocolHandler(string handlerType, out IProtocolHandler protocolHandler) {
            protocolHandler = null;
            if (string.IsNullOrEmpty(handlerType)) {
                return false;
            }

            // The handler class is found by matching the call type against
            // ProtocolHandlerAttribute ids; a null instance from the factory also counts as not
            // found.
            if (!_appConstructTypeResolver.TryGetAppConstructTypeWithId<ProtocolHandlerAttribute>(handlerType, out var handlerAppConstructType)) {
                return false;
            }

            protocolHandler = _appConstructFactory.Create<IProtocolHandler>(handlerAppConstructType);
            return protocolHandler != null;
        }

        private void DisplayError(string logMessage, Exception exception = null) {
            if (exception != null) {
                Logger.Error(logMessage, exception);
            }
            else {
                Logger.Error(logMessage);
            }

            // Only a ProtocolHandlerException can supply the user-facing text. Any other
            // exception, or an empty text, shows the generic unknown-error message.
            string errorMessageToDisplay = (exception as ProtocolHandlerException)?.ErrorMessageToDisplay;
            if (string.IsNullOrEmpty(errorMessageToDisplay)) {
                errorMessageToDisplay = Strings.ErrorMessageUnknownError;
            }
            _dialogManager.ShowDialog(Strings.ErrorTitle, errorMessageToDisplay);
        }

        private void LogError(string logMessage) {
            Logger.Error(logMessage);
        }
    }
}
