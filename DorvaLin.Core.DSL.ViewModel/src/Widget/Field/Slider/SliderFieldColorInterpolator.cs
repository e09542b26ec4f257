/*
 * Maps a decimal slider value to a display color according to the chosen colour scheme. The
 * constructor stores the slider range, picks the start and end colors, and builds an inner
 * double-based interpolator. For None, the inner interpolator returns the default range color
 * across the whole range. For the two gradient schemes, it joins two linear segments that meet at
 * an orange midpoint halfway between the gradient bounds. ColorAt converts the value to double and
 * delegates to the inner interpolator.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Common.Drawing.Colors;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Slider
{
    using IColorInterpolator = DorvaLin.Core.Framework.Common.Drawing.Colors.IColorInterpolator;

    public class SliderFieldColorInterpolator : IColorInterpolator
    {
        /// <summary>
        /// Built once in the constructor. It is the only object ColorAt consults, so the exposed
        /// Start/End properties never affect lookups.
        /// </summary>
        private readonly Base.Resource.IColorInterpolator _colorInterpolator;

        public Color StartColor { get; }

        public Color EndColor { get; }

        public decimal StartValue { get; }

        public decimal EndValue { get; }

        /// <summary>
        /// Passes the slider bounds as the gradient bounds, so the gradient spans the full slider
        /// range.
        /// </summary>
        public SliderFieldColorInterpolator(decimal minValue, decimal maxValue, SliderFieldColorScheme scheme) :
            this(minValue, maxValue, minValue, maxValue, scheme)
        {
        }

        public SliderFieldColorInterpolator(decimal minValue, decimal maxValue, decimal gradientStart, decimal gradientEnd,
            SliderFieldColorScheme scheme)
        {
            // These hold the slider range, not the gradient bounds. With gradientStart 20 on a 0
            // to 100 slider, StartValue is still 0.
            StartValue = minValue;
            EndValue = maxValue;

            switch (scheme)
            {
                case SliderFieldColorScheme.None:
                    StartColor = Colors.SliderFieldRangeDefault;
                    EndColor = Colors.SliderFieldRangeDefault;
                    _colorInterpolator = CreateConstantInterpolator();
                    break;
                case SliderFieldColorScheme.RedToGreen:
                    StartColor = Colors.SliderFieldRangeRed;
                    EndColor = Colors.SliderFieldRangeGreen;
                    _colorInterpolator = CreateColorInterpolator(gradientStart, gradientEnd, Colors.SliderFieldRangeRed, Colors.SliderFieldRangeOrange,
                        Colors.SliderFieldRangeGreen);
                    break;
                case SliderFieldColorScheme.GreenToRed:
                    StartColor = Colors.SliderFieldRangeGreen;
                    EndColor = Colors.SliderFieldRangeRed;
                    _colorInterpolator = CreateColorInterpolator(gradientStart, gradientEnd, Colors.SliderFieldRangeGreen, Colors.SliderFieldRangeOrange,
                        Colors.SliderFieldRangeRed);
                    break;
            }
        }

        private Base.Resource.IColorInterpolator CreateConstantInterpolator()
        {
            // The same color is returned for every value between the slider bounds.
            return new ConstantColorInterpolator((double) StartValue, (double) EndValue, Colors.SliderFieldRangeDefault);
        }

        private Base.Resource.IColorInterpolator CreateColorInterpolator(decimal gradientStart, decimal gradientEnd, Color startColor, Color middleColor, Color endColor)
        {
            // Midpoint of the gradient bounds: start 20 and end 80 give 20 + 60/2 = 50, so colors
            // run red→orange over 20..50 and orange→green over 50..80 for RedToGreen.
            decimal gradientMiddle = gradientStart + (gradientEnd - gradientStart) / 2;

            return new MultiColorInterpolator(
                new LinearColorInterpolator((double) gradientStart, startColor, (double) gradientMiddle, middleColor),
                new LinearColorInterpolator((double) gradientMiddle, middleColor, (double) gradientEnd, endColor));
        }

        public Color ColorAt(decimal value)
        {
            return _colorInterpolator.ColorAt((double) value);
        }
    }
}
