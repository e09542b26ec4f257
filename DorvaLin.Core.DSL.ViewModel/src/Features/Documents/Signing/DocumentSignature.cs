/*
 * Wraps a signature with an identifier and a settable placement rectangle; Strokes and ImageBytes
 * return null when the signature passed in is null.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing {
    public sealed class DocumentSignature {
        private readonly CrossSignature _signature;

        public CrossPath[] Strokes => _signature?.Strokes;
        public byte[] ImageBytes => _signature?.ImageBytes;

        public CrossRect? Rect { get; set; }

        public string Id { get; }

        public DocumentSignature(string id, CrossSignature signature) {
            _signature = signature;
            Id = id;
        }
    }
}
