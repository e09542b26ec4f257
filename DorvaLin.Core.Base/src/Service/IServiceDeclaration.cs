/*
 * Exposes the interface Type that identifies a declared service.
 */
using System;

namespace DorvaLin.Core.Base.Service
{
    public interface IServiceDeclaration
    {
        Type InterfaceType { get; }
    }
}
