using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    /// <summary>
    /// References an object type icon by its id.
    /// </summary>
    public class ObjectTypeIconWatchImageReference : WatchImageReference
    {
        /// <summary>
        /// The object type.
        /// Needed to find icon.
        /// </summary>
        public ObjectType ObjectType { get; }

        /// <summary>
        /// Initializes a new <see cref="ObjectTypeIconWatchImageReference"/> instance.
        /// </summary>
        /// <param name="imageId">The image id.</param>
        /// <param name="objectType">The object type.</param>
        public ObjectTypeIconWatchImageReference(string imageId, ObjectType objectType) : base(imageId)
        {
            // The object type is kept next to the image id because the image id alone does not
            // locate the icon.
            ObjectType = objectType;
        }
    }
}
