/*
 * Immutable holder for a captured signature's stroke paths, image bytes and dimensions, all kept
 * exactly as passed, with arrays held by reference.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing {
    public class CrossSignature {
        public CrossPath[] Strokes { get; }
        public byte[] ImageBytes { get; }
        public CrossSize Dimensions { get; }

        public CrossSignature(CrossPath[] strokes, byte[] imageBytes, CrossSize dimensions) {
            Strokes = strokes;
            ImageBytes = imageBytes;
            Dimensions = dimensions;
        }
    }
}
