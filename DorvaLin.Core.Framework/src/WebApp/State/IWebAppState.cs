/*
 * Opaque state handed to a web app; its sole member, Unload, releases it.
 */
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.WebApp.State {
    public interface IWebAppState {
        void Unload();
    }
}
