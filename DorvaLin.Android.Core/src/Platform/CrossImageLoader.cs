/*
 * Android implementation of the shared image loader, producing CrossBitmap wrappers around
 * Drawables and showing them in image views. Resource names are looked up as app drawables. Files
 * and streams are decoded through BitmapFactory in CreateDrawable, which applies an optional
 * display density, optional downscaling to a maximum size and an optional tint. CrossBitmap
 * records whether its drawable came from app resources.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Android.NativeHelpers;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using Exception = System.Exception;

namespace DorvaLin.Android.Core.Platform
{
	public partial class CrossImageLoader : CrossImageLoaderBase<View, CrossImageLoader.CrossBitmap>, CrossImageLoader.IPlatformImageLoader
	{
		private static IPlatformImageLoader _instance;

		/// <summary>
		/// The first access resolves the loader from the IOC container and caches it in the static
		/// field; later accesses reuse that instance.
		/// </summary>
		public static IPlatformImageLoader Instance => _instance ?? (_instance = IOC.Resolve<IPlatformImageLoader>());

		public CrossImageLoader(DorvaLin.Core.Base.Interface.ICrossDispatcher crossDispatcher, IMainThreadDispatcher mainThreadDispatcher) : base(crossDispatcher, mainThreadDispatcher)
		{
		}

		protected override Task<Stream> LoadStreamFromResourceAsync(string resourceName)
		{
			var drawableName = GetDrawableName(resourceName);
			var drawableStream = Application.Context.GetDrawableStream(drawableName);
			return Task.FromResult(drawableStream);
		}

		protected override Task<ICrossBitmap> LoadBitmapFromResourceAsync(string resourceName, CrossBitmapDecodeOptions decodeOptions)
		{
			var drawableName = GetDrawableName(resourceName);
			var drawable = Application.Context.GetDrawable(drawableName);

			// A null drawable gives a completed task with a null bitmap instead of an exception.
			if (drawable == null)
			{
				return Task.FromResult<ICrossBitmap>(null);
			}

			if (decodeOptions.TintColor.HasValue)
			{
				drawable = drawable.Tint(decodeOptions.TintColor.Value);
			}

			// true marks the drawable as coming from app resources; the decoded paths below pass
			// false.
			return Task.FromResult<ICrossBitmap>(new CrossBitmap(drawable, true));
		}

		protected Task<ICrossBitmap> LoadBitmapFromStreamAsync(Stream stream, CrossBitmapDecodeOptions decodeOptions)
		{
			var drawable = CreateDrawable(decodeOptions, bitmapOptions =>
			{
				// Rewinds the stream so that one already read from is decoded from its start;
				// setting Position requires a seekable stream.
				stream.Position = 0;
				using (var stremWrapper = new FastInputStream(stream, true))
				{
					return BitmapFactoryHelpers.DecodeStream(stremWrapper, bitmapOptions);
				}
			});

			return Task.FromResult<ICrossBitmap>(new CrossBitmap(drawable, false));
		}

		protected override Task<ICrossBitmap> LoadBitmapFromFileAsync(ICrossPlatformFile file, CrossBitmapDecodeOptions decodeOptions)
		{
			var drawable = CreateDrawable(decodeOptions, bitmapOptions => BitmapFactory.DecodeFile(file.Path, bitmapOptions));
			return Task.FromResult<ICrossBitmap>(new CrossBitmap(drawable, false));
		}

		private Drawable CreateDrawable(CrossBitmapDecodeOptions decodeOptions, Func<BitmapFactory.Options, Bitmap> createBitmapFunc)
		{
			var displayMetrics = Application.Context.Resources?.DisplayMetrics;
			var bitmapOptions = new BitmapFactory.Options();

			// To support hard bitmap sizing (for better performance during rendering) we need to set the density.
			// Otherwise the bitmap would be resized in rendering process.
			if (decodeOptions.ScaleToDisplay && displayMetrics != null && displayMetrics.Density != 0)
			{
				// Example: Xdpi 420 with Density 2.625 gives an InDensity of (int)(420 / 2.625) =
				// 160. This step is skipped when scaling to display is off or no nonzero density
				// is known.
				bitmapOptions.InDensity = (int) (displayMetrics.Xdpi/displayMetrics.Density);
			}

			// Decode bitmap
			var bitmap = createBitmapFunc(bitmapOptions);
			Drawable drawable;

			// Needs scaling?
			if (decodeOptions.MaxWidth != null || decodeOptions.MaxHeight != null)
			{
				(var needsScaling, var width, var height) = GetScalingParameters(decodeOptions, bitmapOptions.OutWidth, bitmapOptions.OutHeight, displayMetrics?.Density ?? 1f);
				// GetScalingParameters receives the size BitmapFactory reported in OutWidth and
				// OutHeight, and a density of 1 when display metrics are missing; the resized copy
				// is made without filtering.
				if (needsScaling)
				{
					bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, false);
				}
			}

			// Passing the app resources gives the drawable the display density of those resources.
			drawable = new BitmapDrawable(Application.Context.Resources, bitmap);

			// Bitmap needs to be tinted?
			if (decodeOptions.TintColor.HasValue)
			{
				drawable = drawable.Tint(decodeOptions.TintColor.Value);
			}

			return drawable;
		}

		protected override void SetView(View view, CrossBitmap bitmap)
		{
			// Views other than ImageView are left unchanged, and a null bitmap clears the image.
			if (view is ImageView imageView)
			{
				imageView.SetImageDrawable(bitmap?.Drawable);
			}
		}

		private string GetDrawableName(string resourceName)
		{
			// Example: "ProductSpecific/logo" becomes "logo"; names without the prefix are used as
			// given.
			if (resourceName.StartsWith("ProductSpecific/", StringComparison.Ordinal))
			{
				return resourceName.Substring("ProductSpecific/".Length);
			}

			return resourceName;
		}

		public class CrossBitmap : ICrossBitmap
		{
			public Drawable Drawable { get; }

			public bool IsResourceDrawable { get; }

			public CrossBitmap(Drawable drawable, bool isResourceDrawable)
			{
				Drawable = drawable;
				IsResourceDrawable = isResourceDrawable;
			}
		}
	}
}
