using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.CrossApp.Core.Backend
{
    /// <summary>
    /// The gW product's IBackend: the combined (online and offline) backend, with the reports
    /// (report templates and report generation) served through it as the decorator base forwards
    /// them.
    /// </summary>
    public class CombinedBackendWithGwReportsDecorator : CombinedBackendDecorator
    {
        public CombinedBackendWithGwReportsDecorator(CombinedBackend combinedBackend)
            : base(combinedBackend)
        {
        }
    }
}
