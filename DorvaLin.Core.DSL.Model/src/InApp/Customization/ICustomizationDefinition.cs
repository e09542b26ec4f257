/*
 * Login appearance overrides: a nullable header color, a collection of hero images, and a logo.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.Model.InApp.Customization
{
    public interface ICustomizationDefinition
    {
        Color? HeaderColor { get; }

        IReadOnlyCollection<LoginCustomImageInfo> HeroImages { get; }

        LoginCustomImageInfo Logo { get; }
    }
}
