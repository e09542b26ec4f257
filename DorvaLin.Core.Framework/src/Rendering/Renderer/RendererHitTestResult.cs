namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    /// <summary>
    /// Represents the hit test result of a renderer
    /// </summary>
    /// <remarks />
    public readonly struct RendererHitTestResult
    {
        public RendererAreaType AreaType { get; }
        public string AreaId { get; }

        /// <summary>
        /// Creates a custom area
        /// </summary>
        /// <param name="areaId">The area id</param>
        /// <remarks />
        public static RendererHitTestResult CreateCustomArea(string areaId)
        {
            // Custom areas are the only results that carry an id; the public constructor always
            // leaves it null.
            return new RendererHitTestResult(RendererAreaType.CustomArea, areaId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RendererHitTestResult" /> struct.
        /// </summary>
        /// <param name="areaType">The area type.</param>
        /// <remarks />
        public RendererHitTestResult(RendererAreaType areaType)
            : this(areaType, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RendererHitTestResult" /> struct.
        /// </summary>
        /// <param name="areaType">The area type.</param>
        /// <param name="areaId">The area id.</param>
        /// <remarks />
        private RendererHitTestResult(RendererAreaType areaType, string areaId)
        {
            AreaType = areaType;
            AreaId = areaId;
        }
    }
}
