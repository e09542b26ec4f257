namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    /// <summary>
    /// Base implementation which indicates a reference to a image in the image cache or image resources.
    /// </summary>
    /// <remarks>
    /// Needed to avoid huge transmit amounts by sending all the images by pebble api calls.
    /// </remarks>
    public abstract class WatchImageReference
    {
        /// <summary>
        /// The id of the image. Is used as id to resolve base64 encoded content.
        /// </summary>
        public string ImageId { get; }

        /// <summary>
        /// Initializes a new <see cref="WatchImageReference"/> instance.
        /// </summary>
        /// <param name="imageId">The id of the image. Is used as id to resolve base64 encoded content.</param>
        protected WatchImageReference(string imageId)
        {
            ImageId = imageId;
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        /// <param name="other">The object to compare with the current object. </param>
        protected bool Equals(WatchImageReference other)
        {
            // Only ImageId counts, so two references of the same subclass with different AppId or
            // ObjectType are equal.
            return ImageId == other.ImageId;
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match is required, so an app icon and an object type icon sharing an
            // ImageId are not equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((WatchImageReference)obj);
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
        public override int GetHashCode()
        {
            // A null ImageId hashes to 0, which is consistent with Equals treating two null ids as
            // equal.
            return ImageId?.GetHashCode() ?? 0;
        }
    }
}
