/*
 * Maps a context item definition to the .NET type that represents it.
 */
using System;
using DorvaLin.Core.DSL.Model.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public interface IContextItemTypeResolver
    {
        Type ResolveType(ContextItemDefinition contextItemDefinition);
    }
}
