/*
 * Runs JavaScript for the scripting framework on a Jint engine owned by each context, implementing
 * the hooks of ScriptContextBase. Source is parsed into a Script wrapper around the parsed
 * Program, which is then executed; the context can read the completion value and wait on pending
 * promises. Global names live directly on the engine's global object, either as plain read-only
 * values or as getter-only accessors. On first read, such an accessor runs a script or factory and
 * replaces itself with the real value. Jint's JavaScriptException is converted through
 * ScriptValueBoxer, and CLR values enter the engine through ScriptValueBoxer with the context's
 * object instance cache.
 */
using System;
using System.Threading.Tasks;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Parser;
using Jint.Parser.Ast;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Caching;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Scripting.Modules;
using DorvaLin.Core.Framework.Scripting.Permission;
using System.Collections.Generic;
using System.Linq;
namespace DorvaLin.Scripting
{
    public class ScriptContext : ScriptContextBase<JsValue>
    {
        /// <summary>
        /// Created in the constructor, so every context, including each one made by Clone, starts
        /// with its own fresh global object.
        /// </summary>
        private readonly Engine _engine;

        public ScriptContext(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository, IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IGlobalScriptLibraryRepository globalScriptLibraryRepository, IScriptModuleRepository scriptModuleRepository, IInAppDefinitionRepository inAppDefinitionRepository,
            ICountryRepository countryRepository, string inAppId, IScriptDataContext dataContext, IScriptObjectInstanceCache scriptObjectInstanceCache, ScriptOptionalFeatures optionalFeatures)
            : base(session, corePermissionOwnerRepository, scriptPermissionOwnerFactory, globalScriptLibraryRepository, scriptModuleRepository, inAppDefinitionRepository, countryRepository,
                   inAppId, dataContext, scriptObjectInstanceCache, optionalFeatures)
        {
            _engine = new Engine();
        }

        protected override void InitializeGlobalObjectAlias()
        {
            // Both names point at the same global object, so scripts can reach it as __Global or
            // as globalThis.
            _engine.SetValue("__Global", (JsValue) _engine.Global);
            _engine.SetValue("globalThis", (JsValue) _engine.Global);
        }

        #region IScriptContext implementation

        public override IScript ParseScript(string source)
        {
            try
            {
                var parser = new JavaScriptParser();
                // The parsed Program is kept in a Script so the same parse can be handed to
                // Execute later; parsing and execution are separate steps.
                return new Script(parser.Parse(source));
            }
            catch (ParserException exception)
            {
                // Syntax errors leave as ScriptParsingException wrapping the Jint exception, so
                // callers of ParseScript see no Jint parser types.
                throw new ScriptParsingException(exception);
            }
        }

        protected override JsValue Evaluate(IScript script)
        {
            try
            {
                Execute(script);
                // The completion value is that of the last evaluated statement; for the source
                // "var a = 2; a * 3" it is 6.
                return _engine.GetCompletionValue();
            }
            catch (JavaScriptException exception)
            {
                throw ScriptValueBoxer.FromScriptException(exception);
            }
        }

        private void Execute(IScript script)
        {
            // Only Script objects produced by this class are accepted: a null script, another
            // IScript implementation, or a Script with no Program all end in ScriptException
            // before the engine is touched.
            var internalScript = script as Script;
            if (internalScript?.Program == null)
                throw new ScriptException("The specified script is not valid.");

            var program = internalScript.Program;

            try
            {
                _engine.Execute(program);
            }
            catch (JavaScriptException exception)
            {
                throw ScriptValueBoxer.FromScriptException(exception);
            }
        }

        protected override async Task WaitForScriptCompletionAsync()
        {
            try
            {
                // The wait happens only when the flag is an own property of the global object
                // holding boolean true; a missing flag, a non-boolean value or false return at
                // once.
                if (_engine.Global.HasOwnProperty("__HasPendingPromises"))
                {
                    var pendingPromisesAccessor = _engine.Global.GetOwnProperty("__HasPendingPromises");
                    if (pendingPromisesAccessor.Value.IsBoolean() && pendingPromisesAccessor.Value.AsBoolean())
                    {
                        // The completion instance is handed to __Internal.awaitAllPendingPromises,
                        // which must exist on the global object whenever the flag is true; the
                        // await lasts until that instance yields its result.
                        var completionInstance = new TaskCompletionInstance(_engine);
                        _engine.Global.Get("__Internal").AsObject().Get("awaitAllPendingPromises").Invoke(completionInstance);

                        await completionInstance.GetResultAsync();
                    }
                }
            }
            catch (JavaScriptException exception)
            {
                throw ScriptValueBoxer.FromScriptException(exception);
            }
        }

        protected override void ExecuteGlobalFunction(string objectName, string functionName, params object[] arguments)
        {
            try
            {
                // Each CLR argument is boxed with the shared instance cache; then objectName is
                // looked up on the global object and its member functionName is invoked with the
                // boxed values, and any return value is discarded.
                var scriptArguments = arguments.Select(arg => ScriptValueBoxer.ToScriptValue(_engine, arg, ObjectInstanceCache)).ToArray();

                _engine
                    .Global
                    .Get(objectName)
                    .AsObject()
                    .Get(functionName)
                    .Invoke(scriptArguments);
            }
            catch (JavaScriptException exception)
            {
                throw ScriptValueBoxer.FromScriptException(exception);
            }
        }

        protected override IEnumerable<string> GetGlobalPropertyNames()
        {
            // Returns the keys of all own properties of the global object, enumerable or not,
            // including the accessors installed for lazy objects.
            return _engine.Global.GetOwnProperties().Select(propertyPair => propertyPair.Key);
        }

        protected override void RemoveGlobalProperty(string globalPropertyName)
        {
            _engine.Global.RemoveOwnProperty(globalPropertyName);
        }

        protected override bool HasGlobalProperty(string globalPropertyName)
        {
            return _engine.Global.HasOwnProperty(globalPropertyName);
        }

        protected override object UnboxScriptValue(JsValue scriptValue)
        {
            return ScriptValueBoxer.FromScriptValue(_engine, scriptValue);
        }

        protected override void DefineLazyGlobalObject(string globalObjectName, Func<IScript> scriptFactory)
        {
            // The getter's own argument is ignored; the name and factory are captured so the first
            // read can build the value.
            Func<JsValue, JsValue> getter = value => InitializeLazyGlobalObject(globalObjectName, scriptFactory);

            DefineLazyGlobalObject(globalObjectName, getter);
        }

        protected override void DefineLazyGlobalObjects(string[] globalObjectNames, Func<IScript> scriptFactory)
        {
            //since Jint is a single threaded JS enginge we do not need to care for race conditions
            foreach (var currentObjectName in globalObjectNames)
            {
                // Any earlier definition under this name is removed before the accessor is
                // installed.
                UndefineGlobalObject(currentObjectName);

                // Declared inside the loop so each accessor captures its own currentObjectName.
                // With names A and B, reading A removes both accessors, runs the script once and
                // returns A. A later read of B finds the value that same run defined instead of
                // running the script again.
                JsValue getter(JsValue value)
                {
                    //if one of the parsed objects is accessed we're not 
                    //only invaliding the accessed one but all of the fragment
                    foreach (var objectName in globalObjectNames)
                        UndefineGlobalObject(objectName);

                    var objectScript = scriptFactory();
                    Execute(objectScript);
                    // If the script does not define currentObjectName, this read yields undefined.
                    return _engine.GetValue(currentObjectName);
                }
                var getterFunctionInstance = new GetterFunctionInstance(_engine, getter);
                // Accessor with only a getter; the setter slot is undefined.
                var propertyDescriptor = new PropertyDescriptor(getterFunctionInstance, JsValue.Undefined, null, null);
                _engine.Global.DefineOwnProperty(currentObjectName, propertyDescriptor, throwOnError: false);
            }
        }

        protected override void DefineLazyGlobalObject(string globalObjectName, Func<ScriptObjectBase> objectFactory)
        {
            Func<JsValue, JsValue> getter = value => InitializeLazyGlobalObject(globalObjectName, objectFactory);

            DefineLazyGlobalObject(globalObjectName, getter);
        }

        protected override void DefineGlobalObject(string globalObjectName, object globalObjectValue)
        {
            UndefineGlobalObject(globalObjectName);

            var propertyValue = ScriptValueBoxer.ToScriptValue(_engine, globalObjectValue, ObjectInstanceCache);
            // The value is read-only and hidden from enumeration but stays configurable, so a
            // later definition can replace it.
            var propertyDescriptor = new PropertyDescriptor(propertyValue, writable: false, enumerable: false, configurable: true);
            _engine.Global.DefineOwnProperty(globalObjectName, propertyDescriptor, throwOnError: false);
        }

        protected override void UndefineGlobalObject(string globalObjectName)
        {
            _engine.Global.RemoveOwnProperty(globalObjectName);
        }

        private void DefineLazyGlobalObject(string globalObjectName, Func<JsValue, JsValue> getter)
        {
            UndefineGlobalObject(globalObjectName);

            //variables declared with var are non configurable according to the spec:
            //http://www.ecma-international.org/ecma-262/7.0/#sec-globaldeclarationinstantiation
            //therefore (g)jint currently doesnt support overwriting global properties no matter what the
            //configurable-level is set to and you'll have to specifiy getter and setter in the property descriptor
            var getterFunctionInstance = new GetterFunctionInstance(_engine, getter);
            var propertyDescriptor = new PropertyDescriptor(getterFunctionInstance, JsValue.Undefined, null, null);
            _engine.Global.DefineOwnProperty(globalObjectName, propertyDescriptor, throwOnError: false);

        }

        private JsValue InitializeLazyGlobalObject(string globalObjectName, Func<IScript> scriptFactory)
        {
            // The accessor is removed before the script runs, so a script that declares
            // globalObjectName defines it as an ordinary global and later reads no longer reach
            // this method.
            UndefineGlobalObject(globalObjectName);

            var objectScript = scriptFactory();
            Execute(objectScript);
            return _engine.GetValue(globalObjectName);
        }

        private JsValue InitializeLazyGlobalObject(string globalObjectName, Func<ScriptObjectBase> objectFactory)
        {
            UndefineGlobalObject(globalObjectName);

            var scriptObject = objectFactory();
            // A null factory result is stored as JavaScript null and nothing is cached; a non-null
            // object is wrapped and registered with the cache as a global object instance.
            var scriptObjectInstance = scriptObject != null ? new ScriptObjectInstance(_engine, scriptObject, ObjectInstanceCache) : null;
            if (scriptObjectInstance != null)
                ObjectInstanceCache.CacheGlobalObjectInstance(scriptObjectInstance);
            var propertyValue = scriptObjectInstance != null ? (JsValue) scriptObjectInstance : JsValue.Null;
            // Replaces the accessor with a data property that is not writable, not enumerable and
            // configurable, so the factory runs only on the first read.
            _engine.Global.FastAddProperty(globalObjectName, propertyValue, false, false, true);

            return propertyValue;
        }

        protected override ScriptContextBase<JsValue> Clone()
        {
            // The copy shares session, repositories, in-app id, data context and optional
            // features. It gets a new instance cache and, through the constructor, a new engine,
            // so no script state or wrapped objects carry over.
            return new ScriptContext(Session, CorePermissionOwnerRepository, ScriptPermissionOwnerFactory, GlobalScriptLibraryRepository, ScriptModuleRepository,
                                     InAppDefinitionRepository, CountryRepository, InAppId, DataContext, new ScriptObjectInstanceCache(), OptionalFeatures);
        }

        #endregion

        #region Script implementation

        /// <summary>
        /// Opaque handle returned by ParseScript; only Execute reads its Program.
        /// </summary>
        private class Script : IScript
        {
            public Script(Program program)
            {
                Program = program;
            }

            public Program Program { get; }
        }

        #endregion
    }
}
