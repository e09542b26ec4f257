using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using ImTools;

namespace DryIoc
{
    /// <summary>Generates concrete factories for requests.</summary>
    public interface IConcreteFactoryGenerator
    {
        /// <summary>A collection of already generated factories.</summary>
        ImTools.ImHashMap<KV<Type, object>, ReflectionFactory> GeneratedFactories { get; }

        /// <summary>Generates the factory for the request.</summary>
        Factory GetGeneratedFactory(Request request, bool ifErrorReturnDefault = false);
    }
}
