/*
 * Turns raw sensor angles from an OrientationEventListener into snapped device angles of 0, 90,
 * 180 or 270, and notifies registered listeners when the snapped angle changes. The constructor
 * reads the display rotation and detects whether the device's natural orientation is landscape; if
 * it is, an offset of 90 shifts angles into a portrait-based frame. Callers turn sensing on and
 * off with Enable and Disable. The nested listener writes OrientationAngle back through the
 * private holder interface, then reads the offset-corrected angle and Orientation to pass to each
 * listener.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public class OrientationHandler : OrientationHandler.IOrientationHolder
    {
        /// <summary>
        /// These are degrees beyond the 45° midpoint that a reading must lie from the current
        /// snapped angle before a new angle is taken.
        /// </summary>
        private const int OrientationHysteresis = 10;

        private readonly int _orientationAngleOffset;
        private readonly SpecialOrientationEventListener _orientationEventListener;

        private readonly SurfaceOrientation _displayRotation;

        /// <summary>
        /// The value -1 means no reading yet. The event listener always accepts the first reading,
        /// and GetOrientationAngle treats -1 as 0.
        /// </summary>
        public int OrientationAngle { get; set; } = -1;
        public HashSet<IOrientationChangeListener> OrientationChangeListeners { get; } = new HashSet<IOrientationChangeListener>();

        public OrientationHandler(Context context)
        {
            _orientationEventListener = new SpecialOrientationEventListener(context, this);
            // Both values are read once at construction; a later display rotation is not reflected
            // in them.
            _displayRotation = GetDeviceDisplayRotation(context);
            Orientation defaultOrientation = GetDeviceDefaultOrientation(context);
            _orientationAngleOffset = defaultOrientation == Orientation.Landscape ? 90 : 0;
        }

        public int GetOrientationAngleOffset()
        {
            return _orientationAngleOffset;
        }

        public SurfaceOrientation GetDisplayRotation()
        {
            return _displayRotation;
        }

        public void Enable()
        {
            _orientationEventListener.Enable();
        }
        
        public void Disable()
        {
            _orientationEventListener.Disable();
        }

        /// <summary>
        /// With offset 0, an angle of 0 becomes 360 and other angles pass through unchanged. With
        /// offset 90, the angles 0, 90, 180 and 270 become 270, 0, 90 and 180.
        /// </summary>
        public int GetOrientationAngle()
        {
            int orientationAngle = OrientationAngle;
            if (orientationAngle == -1)
            {
                orientationAngle = 0;
            }

            return orientationAngle == 0 ? 360 - _orientationAngleOffset : orientationAngle - _orientationAngleOffset;
        }

        public Orientation GetOrientation()
        {
            // Both 360 and 0 fall to the default branch, which returns Portrait.
            switch (GetOrientationAngle())
            {
                case 90:
                    return Orientation.ReverseLandscape;
                case 180:
                    return Orientation.ReversePortrait;
                case 270:
                    return Orientation.Landscape;
                default:
                    return Orientation.Portrait;
            }
        }

        public void AddOrientationChangeListener(IOrientationChangeListener orientationChangeListener)
        {
            // Adding the same listener twice keeps a single entry.
            if (!OrientationChangeListeners.Contains(orientationChangeListener))
            {
                OrientationChangeListeners.Add(orientationChangeListener);
            }
        }

        public void RemoveOrientationChangeListener(IOrientationChangeListener orientationChangeListener)
        {
            if (OrientationChangeListeners.Contains(orientationChangeListener))
            {
                OrientationChangeListeners.Remove(orientationChangeListener);
            }
        }

        private SurfaceOrientation GetDeviceDisplayRotation(Context context)
        {
            return context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.Rotation;
        }

        private Orientation GetDeviceDefaultOrientation(Context context)
        {
            Configuration config = context.Resources.Configuration;
            SurfaceOrientation rotation = GetDeviceDisplayRotation(context);
            // The natural orientation counts as landscape when the screen is landscape at rotation
            // 0 or 180, or portrait at rotation 90 or 270.
            if (((rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180) && config.Orientation == global::Android.Content.Res.Orientation.Landscape) ||
                ((rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270) && config.Orientation == global::Android.Content.Res.Orientation.Portrait))
            {
                return Orientation.Landscape;
            }
            else
                return Orientation.Portrait;
        }

        public enum Orientation
        {
            Landscape = 0,
            ReverseLandscape = 1,
            Portrait = 2,
            ReversePortrait = 3
        }

        public interface IOrientationChangeListener
        {
            void OnOrientationChanged(Orientation orientation, int orientationAngle);
        }

        private interface IOrientationHolder
        {
            int OrientationAngle { get; set; }
            Orientation GetOrientation();
            int GetOrientationAngle();
            HashSet<IOrientationChangeListener> OrientationChangeListeners { get; }
        }

        private class SpecialOrientationEventListener : OrientationEventListener
        {
            private readonly IOrientationHolder _orientationHolder;

            public SpecialOrientationEventListener(
                Context context,
                IOrientationHolder orientationHolder) : base(context)
            {
                _orientationHolder = orientationHolder;
            }

            public override void OnOrientationChanged(int orientation)
            {
                // The value -1 is the unknown orientation that OrientationEventListener reports,
                // for example when the device lies flat. It is ignored, so the last snapped angle
                // holds.
                if (orientation == -1)
                {
                    return;
                }

                var currentOrientationAngle = _orientationHolder.OrientationAngle;
                _orientationHolder.OrientationAngle = CalculateOrientationAngle(orientation, _orientationHolder.OrientationAngle);

                // Listeners are called only when the snapped angle actually changes, not on every
                // sensor reading.
                if (currentOrientationAngle != _orientationHolder.OrientationAngle)
                {
                    foreach (var orientationChangeListener in _orientationHolder.OrientationChangeListeners)
                    {
                        orientationChangeListener.OnOrientationChanged(_orientationHolder.GetOrientation(),
                            _orientationHolder.GetOrientationAngle());
                    }
                }
            }

            private int CalculateOrientationAngle(int orientation, int orientationHistory)
            {
                bool changeOrientation;
                if (orientationHistory == -1)
                {
                    changeOrientation = true;
                }
                else
                {
                    // The distance is measured around the circle. With history 0, a reading of 340
                    // gives a distance of 20 and no change, while 300 gives 60, which reaches the
                    // 55 threshold. That reading snaps to (300 + 45) / 90 * 90 = 270. A first
                    // reading of 320 snaps to 360 % 360 = 0.
                    int dist = Math.Abs(orientation - orientationHistory);
                    dist = Math.Min(dist, 360 - dist);
                    changeOrientation = (dist >= 45 + OrientationHysteresis);
                }

                return changeOrientation ? ((orientation + 45) / 90 * 90) % 360 : orientationHistory;
            }
        }
    }
}
