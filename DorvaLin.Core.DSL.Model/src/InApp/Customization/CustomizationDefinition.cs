/*
 * Holds the login-screen customization built by CustomizationLoader: header color, hero images and
 * logo.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.Model.InApp.Customization
{
    public class CustomizationDefinition : ICustomizationDefinition
    {
        public Color? HeaderColor { get; set; }

        public IReadOnlyCollection<LoginCustomImageInfo> HeroImages { get; set; }

        public LoginCustomImageInfo Logo { get; set; }
    }
}
