/*
 * Loads images embedded as resources in the assembly of the factory's runtime type. It returns
 * them either as NGraphics images built by the current NGraphics platform or as raw streams
 * wrapped in an already completed task.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Drawing.Interface;
using NGraphics;

namespace DorvaLin.Android.Core.Platform
{
    public class CrossImageFactory : ICrossImageFactory
    {
        private readonly IPlatform _currentPlatform;
        private readonly Assembly _containingAssembly;

        public CrossImageFactory()
        {
            _currentPlatform = NGraphicsPlatform.Current;
            // GetType() returns the runtime type, so a subclass reads resources from its own
            // assembly.
            _containingAssembly = GetType().GetTypeInfo().Assembly;
        }

        public IImage CreateRenderableImage(string imagePath)
        {
            var stream = _containingAssembly.FindAndReadResourceStream(imagePath);
            return _currentPlatform.LoadImage(stream);
        }

        /// <summary>
        /// The resource's stream as it is stored, for callers that decode it themselves.
        /// </summary>
        public Task<Stream> GetImageStream(string imagePath)
        {
            return Task.FromResult(_containingAssembly.FindAndReadResourceStream(imagePath));
        }
    }
}
