/*
 * Describes one image quality choice: its caption, optional sublabel, and whether and how strongly
 * to compress, as a maximum dimension and a quality percent. The static presets build a new
 * instance on every access, so Equals and GetHashCode compare by ImageQualityType alone rather
 * than by reference. Get maps a stored ImageQualityType to its preset, and the ISelectorItem
 * members expose the caption and type to generic selector lists.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality
{
    public class ImageQualityValue : ISelectorItem, IEquatable<ImageQualityValue>
    {
        /// <summary>
        /// Original leaves NeedCompression false and keeps the -1 defaults for dimension and
        /// percent.
        /// </summary>
        public static ImageQualityValue Original => new ImageQualityValue(
                                                        caption: Strings.ImageQualitySelectorItemCaptionOriginal,
                                                        imageQualityType: ImageQualityType.Original);

        /// <summary>
        /// Medium caps the dimension at 2048 and uses 70 percent quality.
        /// </summary>
        public static ImageQualityValue Medium => new ImageQualityValue(
                                                      caption: Strings.ImageQualitySelectorItemCaptionMedium,
                                                      subLabel: Strings.ImageQualitySelectorItemExplanationMedium,
                                                      needCompression: true,
                                                      maxImageDimension: 2048,
                                                      qualityPercent: 70,
                                                      imageQualityType: ImageQualityType.Medium);

        /// <summary>
        /// Small halves Medium's dimension cap to 1024 and uses 40 percent quality.
        /// </summary>
        public static ImageQualityValue Small => new ImageQualityValue(
                                                     caption: Strings.ImageQualitySelectorItemCaptionSmall,
                                                     subLabel: Strings.ImageQualitySelectorItemExplanationMedium,
                                                     needCompression: true,
                                                     maxImageDimension: 1024,
                                                     qualityPercent: 40,
                                                     imageQualityType: ImageQualityType.Small);

        public string Caption { get; }
        public string SubLabel { get; }
        public bool NeedCompression { get; }
        public int MaxImageDimension { get; }
        public int QualityPercent { get; }
        public ImageQualityType ImageQualityType { get; }

        /// <summary>
        /// Private, so the three presets are the only way to get a value.
        /// </summary>
        private ImageQualityValue(string caption,
                                  string subLabel = null,
                                  bool needCompression = false,
                                  int maxImageDimension = -1,
                                  int qualityPercent = -1,
                                  ImageQualityType imageQualityType = ImageQualityType.Original)
        {
            Caption = caption;
            SubLabel = subLabel;
            NeedCompression = needCompression;
            MaxImageDimension = maxImageDimension;
            QualityPercent = qualityPercent;
            ImageQualityType = imageQualityType;
        }

        /// <summary>
        /// Any other enum value, such as one cast from an undefined integer, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ImageQualityValue Get(ImageQualityType imageQualityType)
        {
            switch (imageQualityType)
            {
                case ImageQualityType.Original:
                    return Original;
                case ImageQualityType.Medium:
                    return Medium;
                case ImageQualityType.Small:
                    return Small;
                default:
                    throw new ArgumentOutOfRangeException(nameof(imageQualityType), imageQualityType, null);
            }
        }

        /// <summary>
        /// Id is the enum name, for example "Medium" for the Medium preset.
        /// </summary>
        public string Id => ImageQualityType.ToString();
        public string Name => Caption;
        public ICrossImage Icon => null;
        public Color Color => new Color(0, 0, 0, 0);

        public bool Equals(ImageQualityValue other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two values with the same type count as equal even though each preset access yields a
            // distinct object.
            return ImageQualityType == other.ImageQualityType;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match, so an instance of a derived type never equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ImageQualityValue)obj);
        }

        public override int GetHashCode()
        {
            // Uses the enum's integer value, which stays consistent with Equals comparing only the
            // type.
            return (int)ImageQualityType;
        }
    }
}
