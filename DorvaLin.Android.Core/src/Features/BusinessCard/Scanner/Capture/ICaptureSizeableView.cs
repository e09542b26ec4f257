/*
 * Receives a view's new and previous width and height.
 */
namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
	public interface ICaptureSizeableView
    {
        void OnUpdate(int width, int height, int oldWidth, int oldHeight);
    }
}
