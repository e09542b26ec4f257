/*
 * Converts density-independent points to pixels using the application's display density; for
 * example, 10 points at density 2.625 give Math.Round(26.25) = 26.
 */
using Android.Content;
using Android.Util;
using DorvaLin.Core.Base.Interface;
using System;
using Android.App;
using DorvaLin.Core.Base;

namespace DorvaLin.Android.Core.Platform
{
	public sealed class DeviceDependentSizeCalculator : IDeviceDependentSizeCalculator
    {
        private Context Context => Application.Context;

        public double ConvertPointsToDrawingPixels(double points)
        {
            var metrics = Context.Resources.DisplayMetrics;

            return Math.Round(points * metrics.Density);
        }
        public int ConvertPointsToPixels(double points)
        {
            // The value is already rounded, so the cast only changes its type.
            return (int)ConvertPointsToDrawingPixels(points);
        }
    }
}
