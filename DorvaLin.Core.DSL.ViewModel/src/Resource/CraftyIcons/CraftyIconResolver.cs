/*
 * Serves as the base of the icon resolvers. GetIconDescriptor asks the subclass for a bundled
 * resource name and then decides whether to attach a remote icon. Subclasses supply
 * FallbackResourceName and GetResourceIconDescriptor. They can narrow remote icons through
 * HasRemoteIcon or substitute one through GetRemoteIconOverride.
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;
using DorvaLin.Core.DSL.Model.Resources;
using JetBrains.Annotations;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public abstract class CraftyIconResolver : ICraftyIconResolver
    {
        protected abstract string? FallbackResourceName { get; }

        public CraftyIconDescriptor GetIconDescriptor(
            CrossCraftyIcon icon,
            bool iconDownloadingSupported,
            bool preferRemoteIcons)
        {
            // An icon without parameters skips the subclass and takes the fallback.
            var resourceDescriptor = icon.ParameterCount != 0 ? GetResourceIconDescriptor(icon) :
                FallbackResourceIconDescriptor;
            // A remote icon is looked up only when downloading is supported and either remote
            // icons are preferred or no bundled icon matched. For example, with downloading
            // supported, remote not preferred and a match, the result has only the resource name.
            return new CraftyIconDescriptor(
                RemoteIcon: iconDownloadingSupported &&
                    (preferRemoteIcons || resourceDescriptor.IsFallback) ? GetRemoteIcon(icon) :
                    null,
                ResourceName: resourceDescriptor.ResourceName);
        }

        protected abstract CraftyResourceIconDescriptor GetResourceIconDescriptor(
            CrossCraftyIcon icon);

        [Pure]
        protected CraftyResourceIconDescriptor ResourceIconDescriptor(string resourceName)
        {
            return new CraftyResourceIconDescriptor(resourceName, false);
        }

        /// <summary>
        /// Built anew on each read from the current FallbackResourceName.
        /// </summary>
        protected CraftyResourceIconDescriptor FallbackResourceIconDescriptor =>
            new CraftyResourceIconDescriptor(FallbackResourceName, true);

        private CrossCraftyIcon? GetRemoteIcon(CrossCraftyIcon? icon)
        {
            if (icon == null)
                return null;

            // An override replaces the icon, but HasRemoteIcon still filters the replacement.
            var remoteIcon = GetRemoteIconOverride(icon) ?? icon;
            if (!HasRemoteIcon(remoteIcon))
                return null;

            return remoteIcon;
        }

        [Pure]
        protected virtual CrossCraftyIcon? GetRemoteIconOverride(CrossCraftyIcon icon)
        {
            return null;
        }

        [Pure]
        protected virtual bool HasRemoteIcon(CrossCraftyIcon? icon)
        {
            return icon != null && !string.IsNullOrEmpty(icon.Hash);
        }

        protected record struct CraftyResourceIconDescriptor(string? ResourceName, bool IsFallback);
    }
}
