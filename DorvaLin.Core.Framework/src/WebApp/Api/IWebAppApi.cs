/*
 * Defines the typed internal surface that a hosted web app works against: its context, dialogs,
 * input devices, navigation, REST fetches, object searches, settings, state, design tokens, web
 * font stylesheet and language. Members that wait for an outcome return tasks that complete with
 * the dialog result, REST response or search response. Reload, home, back, URL change and resize
 * calls are void and return nothing to the caller. Callers can read ReloadSupported before calling
 * Reload. HasCapabilites takes a WebAppCapabilities value, and because that enum is a [Flags]
 * enum, one call can ask about several capabilities at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.Dialog;
using DorvaLin.Core.Framework.WebApp.InputDevices;
using DorvaLin.Core.Framework.WebApp.Navigation;
using DorvaLin.Core.Framework.WebApp.Rest;
using DorvaLin.Core.Framework.WebApp.Search;
using DorvaLin.Core.Framework.WebApp.Settings;
using DorvaLin.Core.Framework.WebApp.State;
using DorvaLin.Core.Base.Resource.Tokens;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Api {
    internal interface IWebAppApi {
        /// <summary>
        /// @brief Checks whether or not the API has the given capabilities.
        /// </summary>
        /// <param name="capabilites">The capabilities to check.</param>
        /// <returns>True, if API has requested capabilities, false otherwise.</returns>
        bool HasCapabilites(WebAppCapabilities capabilites);

        IWebAppContext Context { get; }

        Task<WebAppDialogResult> ShowDialogAsync(WebAppDialogRequest dialogRequest);

        IWebAppInputDevices InputDevices { get; }
        
        bool ReloadSupported { get; }
        void Reload();
        
        Task NavigateAsync(WebAppNavigationParams navigationParams);
        void NavigateHome();
        void NavigateBack();

        void UrlChanged(string url);

        IEnumerable<string> Intents { get; }
        
        Task<WebAppRestResponse> Fetch(WebAppRestRequest restRequest);
        
        Task<WebAppSearchResponse> OpenSearchAsync(ObjectTypeName objectTypeName, WebAppSearchQuery searchQuery);

        IWebAppSettings Settings { get; }
        
        IWebAppState State { get; }
        
        IReadOnlyList<DesignToken> DesignTokens { get; }

        Uri WebFontStylesheetUri { get; }

        void RequestResize(double width, double height);

        string Language { get; }
    }
}
