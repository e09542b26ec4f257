/*
 * The host side of one embedded web app. It identifies the app by in-app id and product key, and
 * exposes the serialized API, context and state handed to the app along with its capabilities. It
 * offers calls to run JavaScript, compose hosted URIs from a path, handle URL changes and pass on
 * resize requests. ActivationChanged reports activation with a flag, and Unloaded marks the host
 * going away.
 */
using System;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.WebApp.Activation;
using DorvaLin.Core.Framework.WebApp.Api;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Dialog;
using DorvaLin.Core.Framework.WebApp.Navigation;
using DorvaLin.Core.Framework.WebApp.Rest;
using DorvaLin.Core.Framework.WebApp.State;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp {
    public interface IWebAppHost {
        string InAppId { get; }

        string ProductKey { get; }

        string ParentUrl { get; }

        IWebAppSerializedApi WebAppApi { get; }
        IWebAppContext Context { get; }
        IWebAppState State { get; }

        void ExecuteJavaScript(string javaScriptSource);
        Uri ComposeHostedUri(string path);
        void OnWebAppUrlChange(string url);
        void RequestResize(double width, double height);

        WebAppCapabilities Capabilities { get; }

        event WebAppHostActivationChangedEventHandler ActivationChanged;

        event EventHandler Unloaded;
    }
}
