/*
 * Common tag contract with a type, a smart-tag flag, title, source, category, description, link
 * and icon, comparable for equality.
 */
using System;
using DorvaLin.Core.Base.Resource.Icons;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    public interface ICoreTag : IEquatable<ICoreTag>
    {
        CoreTagType Type { get; }

        bool IsSmartTag { get; }

        string Title { get; }

        string Source { get; }

        string Category { get; }

        string Description { get; }

        Uri Url { get; }

        CrossIcon Icon { get; }
    }
}
