/*
 * Android view that wraps a Xamarin.Controls signature canvas and a clear button behind
 * ICrossSignaturePadControl. Initialize must run after inflation and before attachment or any
 * other call, because it sets the child view fields that every other member uses. The button's
 * click handler is wired on attach and removed on detach. GetSignatureAsync returns null for a
 * blank pad. Otherwise it combines three views of the same drawing: vector paths shifted toward
 * the origin, cropped PNG bytes and the cropped image size.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Android.Core.Features.Documents.Signing.SignaturePad
{
    /// <summary>
    /// Gives the class a fixed Java name so layout XML can reference it by that name.
    /// </summary>
    [Register("dorvaLin.android.core.views.controls.features.SignaturePadControl")]
    public class SignaturePadControl : RelativeLayout, ICrossSignaturePadControl
    {
        private Xamarin.Controls.SignaturePadCanvasView _signaturePad;
        private ImageButton _clearButton;

        private bool _visible;
        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                // Gone rather than Invisible, so a hidden pad takes no layout space.
                Visibility = _visible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public SignaturePadControl(Context context) : base(context)
        {
        }
        
        /// <summary>
        /// Layout inflation from XML calls the constructor taking an attribute set.
        /// </summary>
        public SignaturePadControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        
        public SignaturePadControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public async Task<CrossSignature> GetSignatureAsync()
        {
            if (_signaturePad.IsBlank)
            {
                return null;
            }
            
            var path = GetSignaturePath();
            var signatureBytes = await GetSignatureBytesAsync();
            var signatureDimensions = GetSignatureDimensions();

            return new CrossSignature(path, signatureBytes, signatureDimensions);
        }
        
        private async Task<byte[]> GetSignatureBytesAsync()
        {
            // Cropping with zero padding makes the PNG cover just the drawn strokes.
            var imageSettings = new Xamarin.Controls.ImageConstructionSettings
            {
                Padding = 0f,
                ShouldCrop = true
            };
            
            using (var imageStream = await _signaturePad.GetImageStreamAsync(Xamarin.Controls.SignatureImageFormat.Png, imageSettings))
            {
                // A null stream yields null bytes, and GetSignatureAsync still builds the
                // signature with them.
                if (imageStream == null)
                {
                    return null;
                }

                if (imageStream is MemoryStream ms)
                {
                    // MemoryStream.ToArray copies the whole buffer regardless of the stream
                    // position, so no rewind is needed.
                    return ms.ToArray();
                }
                
                using (var memStream = new MemoryStream())
                {
                    await imageStream.CopyToAsync(memStream);
                    return memStream.ToArray();
                }
            }
        }

        private CrossPath[] GetSignaturePath()
        {
            // The first pass finds the smallest X and Y across all strokes, and every point is
            // then shifted by them. For example, points (30,50) and (40,45) give a minimum of
            // (30,45) and become (0,5) and (10,0).
            var minX = double.MaxValue;
            var minY = double.MaxValue;

            var strokes = _signaturePad.Strokes;
            var paths = new System.Collections.Generic.List<CrossPath>();

            foreach (var point in strokes.SelectMany(stroke => stroke))
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);
            }
            
            foreach (var stroke in strokes)
            {
                // Each stroke must hold at least one point, or stroke[0] throws. The loop below
                // also draws a line to this start point, adding a zero-length first segment.
                var path = new CrossPath(new CrossPoint(stroke[0].X - minX, stroke[0].Y - minY));

                foreach (var point in stroke)
                {
                    path.LineTo(new CrossPoint(point.X - minX, point.Y - minY));
                }
                
                paths.Add(path);
            }

            return paths.ToArray();
        }

        private CrossSize GetSignatureDimensions()
        {
            var image = _signaturePad.GetImage(true, true);

            return new CrossSize(image.Width, image.Height);
        }

        /// <summary>
        /// Must run before the control is attached to a window, because OnAttachedToWindow
        /// subscribes to _clearButton.
        /// </summary>
        public void Initialize()
        {
            _signaturePad = FindViewById<Xamarin.Controls.SignaturePadCanvasView>(Resource.Id.signaturePadView);
            _clearButton = FindViewById<ImageButton>(Resource.Id.signaturePadClearButton);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Subscribing on attach and unsubscribing on detach keeps the handler registered
            // exactly once across repeated attach cycles.
            _clearButton.Click += OnClearButtonClick;
        }

        protected override void OnDetachedFromWindow()
        {
            _clearButton.Click -= OnClearButtonClick;
            
            base.OnDetachedFromWindow();
        }

        private void OnClearButtonClick(object sender, EventArgs e)
        {
            _signaturePad.Clear();
        }
    }
}
