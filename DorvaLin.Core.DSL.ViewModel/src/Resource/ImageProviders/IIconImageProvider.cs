/*
 * Turns icons into images: typed providers handle one icon kind, an aggregate adds address and
 * data-object image sources, and flags tune rendering.
 */
using System;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders
{
    /// <summary>
    /// The in modifier lets a provider for a base icon type serve where one for a derived icon type
    /// is expected.
    /// </summary>
    public interface IIconImageProvider<in TCrossIcon> where TCrossIcon : CrossIcon
    {
        ICrossImage GetImage(TCrossIcon icon, IconImageOptions options = IconImageOptions.Default);
    }

    public interface IImageProviders
    {
        Items.IAddressImageProvider AddressImages { get; }
        Items.IDataObjectImageProviders DataObjectImages { get; }

        ICrossImage GetIconImage(CrossIcon icon, IconImageOptions options = IconImageOptions.Default);
    }

    /// <summary>
    /// As flags, the options combine bitwise; Default is zero, so no option is set.
    /// </summary>
    [Flags]
    public enum IconImageOptions
    {
        Default = 0,
        NoSpecialImages = 1
    }

    public delegate void SpecialIconImageDelegate(IImageProviders imageProviders, Framework.Common.Imaging.CrossImageBuilder imageBuilder);
}
