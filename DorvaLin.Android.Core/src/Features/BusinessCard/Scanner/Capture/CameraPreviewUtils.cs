/*
 * Static helpers for the capture screen: converting density-independent pixels to device pixels,
 * and shrinking or rotating a bitmap by building a Matrix and passing it to Bitmap.CreateBitmap.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Util;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public static class CameraPreviewUtils
    {
        public static int DpToPx(float dp, Resources resources)
        {
            // The int cast truncates toward zero, so a result of 2.6 px becomes 2.
            return (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, resources.DisplayMetrics);
        }

        public static Bitmap GetResizedBitmap(Bitmap bitmap, int size, bool needToRecycle)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;

            float scale;
            
            // The longer side is scaled down to size and the other side follows, keeping the
            // aspect ratio; for example 4000x3000 with size 1000 gives scale 0.25 and a 1000x750
            // result. A square image takes this width branch.
            if (width >= height && width > size)
            {
                scale = (float) size / width;
            } 
            else if (height > width && height > size)
            {
                scale = (float) size / height;
            }
            else
            {
                // The bitmap is already within size on both sides, so the same instance is
                // returned and it is not recycled, even when needToRecycle is true.
                return bitmap;
            }
            
            var matrix = new Matrix();
            matrix.PostScale(scale, scale);
            var resizedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, false);
            if (needToRecycle)
            {
                bitmap.Recycle();
            }

            return resizedBitmap;
        }

        public static Bitmap RotateBitmap(Bitmap bitmap, int rotationAngle)
        {
            // Angle 0 returns the input instance itself, so callers must not recycle the input
            // while still using the result.
            if (rotationAngle == 0)
            {
                return bitmap;
            }
            var matrix = new Matrix();
            matrix.PostRotate(rotationAngle);
            var rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            return rotatedBitmap;
        }
    }
}
