/*
 * Describes a progress bar animation: background and progress flags, total, animation and delay
 * durations, start and end positions and widths, and cubic Bezier control points.
 */
namespace DorvaLin.Core.Framework.Layout
{
	public interface IProgressBar
	{
		bool InBackground { get; }
		bool HasProgress { get; }
		
		int TotalDurationMSecs { get; }
		int AnimationDurationMSecs { get; }
		int DelayMSecs { get; }

		int StartPosition { get; }
		int StartWidth { get; }
		int EndPosition { get; }
		int EndWidth { get; }

		float[] CubicBezierControlPoints { get; }
	}
}
