/*
 * Matches an exported context against a transition form's context definition, or against an
 * extension form's definition together with the host form's context. It also checks whether a
 * context and form state meet the given match properties.
 */
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.Context
{
    public interface IContextMatcher
    {
        ContextMatch MatchTransitionContext(IExportedContext exportedContext,
            ContextDefinition transitionFormContextDefinition);

        ContextMatch MatchExtensionFormContext(IExportedContext exportedContext, IContext hostFormContext,
            ContextDefinition extensionFormContextDefinition);

        bool Matches(IContext context, FormState state, ContextMatchProperties contextMatchProperties);
    }
}
