/*
 * Holds one loaded page of a signable document together with the signatures placed on it, keyed by
 * signature Id. The dictionary is created only by the first AddSignature, so every reader treats a
 * null dictionary as a page without signatures.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing
{
    internal sealed class SignableDocumentPage
    {
        private readonly ICrossDocumentPage _page;
        private Dictionary<string, DocumentSignature> _signatures;


        public int PageIndex
        {
            get { return _page.PageIndex; }
        }


        public ICrossPlatformFile ImageFile
        {
            get { return _page.ImageFile; }
        }


        public bool ContainsSignatures
        {
            // Goes back to false once the last signature is removed, because the emptied
            // dictionary is kept but Any finds nothing in it.
            get { return _signatures != null && _signatures.Any(); }
        }


        public SignableDocumentPage(ICrossDocumentPage page)
        {
            _page = page;
        }


        public bool TryGetSignature(string id, out DocumentSignature signature)
        {
            if (_signatures != null)
            {
                return _signatures.TryGetValue(id, out signature);
            }

            signature = null;
            return false;
        }


        public IEnumerable<DocumentSignature> GetSignatures()
        {
            return _signatures?.Values ?? Enumerable.Empty<DocumentSignature>();
        }


        public void AddSignature(DocumentSignature signature)
        {
            if (_signatures == null)
            {
                _signatures = new Dictionary<string, DocumentSignature>();
            }

            // A signature whose Id is already present replaces the earlier one instead of being
            // added twice.
            _signatures[signature.Id] = signature;
        }


        public void RemoveSignature(string id)
        {
            // Removing an unknown id, or removing anything before the first signature is added,
            // does nothing.
            _signatures?.Remove(id);
        }
    }
}
