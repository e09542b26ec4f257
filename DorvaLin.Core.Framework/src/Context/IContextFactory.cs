/*
 * Creates a context from a definition with form state and a context match, or from context
 * entries, or an empty context. Entries can be given as a params array or as an enumerable. The
 * params overload also accepts zero arguments.
 */
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context
{
    public interface IContextFactory
    {
        IContext CreateContext(ContextDefinition contextDefinition, FormState formState, ContextMatch contextMatch);
        IContext CreateContext(params ContextEntry[] contextEntries);
        IContext CreateContext(IEnumerable<ContextEntry> contextEntries);
        IContext CreateEmptyContext();
    }
}
