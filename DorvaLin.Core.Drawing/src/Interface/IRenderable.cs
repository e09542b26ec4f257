/*
 * Anything that draws itself onto an INGraphicsCanvas.
 */
namespace DorvaLin.Core.Drawing.Interface
{
	public interface IRenderable
	{
		void Render(INGraphicsCanvas canvas);
	}
}
