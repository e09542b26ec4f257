/*
 * Describes an image by resource name; it is valid exactly when the name is non-null and
 * non-empty, and this is fixed at construction.
 */
#region Using Directives

#endregion

namespace DorvaLin.Core.Framework.Common.Imaging.Source
{
    internal class CrossImageResourceSource : ICrossImageResourceSource
    {
        public bool? Valid { get; }

        public string ResourceName { get; }

        public CrossImageResourceSource(string resourceName)
        {
            ResourceName = resourceName;
            Valid = !string.IsNullOrEmpty(resourceName);
        }
    }
}
