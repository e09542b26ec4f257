using System;

namespace DorvaLin.Core.Framework.Scripting.Evaluators.Listeners
{
    /// <summary>
    /// Created by IScriptContext.CreateScriptChangeListener or
    /// IScriptModuleRepository.TryCreateModuleChangeListener. It is IDisposable, so dispose it when
    /// the owner no longer needs change events. Changed is a plain EventHandler, so handlers learn
    /// only that something changed and must evaluate again to get the new value.
    /// </summary>
    public interface IScriptChangeListener : IDisposable
    {

        /// <summary>
        /// How does the change detection work?
        /// 
        /// For every script variable that is exported by the context item (globals, selected data objects, relation, etc.), we listen to a the context item's 
        /// CollectionNeedsRecompute event.
        /// 
        /// CollectionNeedsRecompute is sent, when the global script context recomputes all variables, which is the case 
        /// • Whenever a new form becomes active (=> context item no longer available)
        /// • Whenever selection state changes (=> dependent context item become invalid)
        /// • Whenever a script change is detected (=> dependent context items become invalid, because context of exported items were invalidated)
        /// • Whenever a module script is recomputed: Then the module-item changes. The module exports a global variable for dependent 
        ///   scripts (and contexts) to access (see ModuleScriptChangeListenerWithContextItemUsage)
        /// • Whenever the value of a global scripted field is changed: Then this field changes. Currently, all script contexts and their caches will be invalided,
        ///   so that a change of a single scripted field invalidates lots of contexts but not the app module's context. Nevertheless: A scripted 
        ///   field is propagated to the scripted caches of all scripts, so that a listener should detect such a change.
        /// 
        /// </summary>
        event EventHandler Changed;

    }
}
