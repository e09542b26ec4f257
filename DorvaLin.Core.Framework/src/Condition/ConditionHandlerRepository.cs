/*
 * Turns a condition property from the model into a handler. An id property is resolved to a type
 * registered with HandlerForConditionAttribute and created through the app construct factory. A
 * script property gets a ScriptConditionHandler. Any other property kind, including null, yields
 * null.
 */
namespace DorvaLin.Core.Framework.Condition
{
    using System;
    using DorvaLin.Core.DSL.Model.Widget.Property;
    using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
    using DorvaLin.Core.Framework.Condition.Handler;

    public class ConditionHandlerRepository : IConditionHandlerRepository
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;

        public ConditionHandlerRepository(IAppConstructTypeResolver appConstructTypeResolver,
            IAppConstructFactory appConstructFactory)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
        }

        public IConditionHandler GetConditionHandler(ConditionProperty conditionProperty)
        {
            // Type patterns never match null, so a null property falls through to the null return.
            switch (conditionProperty)
            {
                case ConditionIdProperty conditionIdProperty:
                    return CreateIdConditionHandler(conditionIdProperty);

                case ConditionScriptProperty conditionScriptProperty:
                    return CreateScriptConditionHandler(conditionScriptProperty);
            }

            return null;
        }

        private IConditionHandler CreateIdConditionHandler(ConditionIdProperty conditionIdProperty)
        {
            string conditionId = conditionIdProperty.Id;

            // Looks up the type whose HandlerForConditionAttribute carries this id.
            if (!_appConstructTypeResolver.TryGetAppConstructTypeWithId<HandlerForConditionAttribute>(conditionId,
                out Type handlerType))
            {
                // An unknown id yields a handler that always answers false instead of null, so
                // callers still get a usable handler.
                return new NullConditionHandler();
            }

            return _appConstructFactory.Create<IConditionHandler>(handlerType);
        }

        private IConditionHandler CreateScriptConditionHandler(ConditionScriptProperty conditionScriptProperty)
        {
            return new ScriptConditionHandler(conditionScriptProperty);
        }
    }
}
