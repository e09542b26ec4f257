/*
 * Image factory that also builds a drawable NGraphics image from a path.
 */
using NGraphics;
using DorvaLin.Core.DSL.ViewModel.Resource;

namespace DorvaLin.Core.Drawing.Interface
{
	public interface ICrossImageFactory : IResourceImageFactory
	{
		IImage CreateRenderableImage(string imagePath);
	}
}
