/*
 * Supplies core and product assemblies, a storage provider type, and Initialize and
 * OnServicesRegistered hooks.
 */
using System;
using System.Reflection;

namespace DorvaLin.CrossApp.Core
{
    public interface IPlatformServiceRegistry
    {
        Assembly CoreAssembly { get; }

        Assembly ProductAssembly { get; }

        Type StorageProviderType { get; }

        void Initialize();

        void OnServicesRegistered();
    }
}
