using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.Framework.Layout
{
	public class ProgressBar : BaseViewModel, IProgressBar
	{
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		/// <summary>
		/// Milliseconds of total duration per unit of width, applied with a 1000 ms floor.
		/// </summary>
		private const float MSECS_PER_DP = 1.4f;
		private int _screenWidth;

		private IProgressTracker _progressTracker;

		public IProgressTracker ProgressTracker
		{
			get { return _progressTracker; }
			set { SetProgressTracker(value); }
		}

		private bool _inBackground;

		public bool InBackground
		{
			get { return _inBackground; }
			set
			{
				if (_inBackground == value)
				{
					return;
				}

				_inBackground = value;
				OnPropertyChanged(nameof(InBackground));
			}
		}

		private bool _hasProgress;

		public bool HasProgress
		{
			get { return _hasProgress; }
			set
			{
				if (_hasProgress == value)
				{
					return;
				}

				_hasProgress = value;
				// Raised through the dispatcher because this setter also runs from the tracker's
				// ProgressChanged handler, on whatever thread raises that event.
				_mainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(HasProgress)));
			}
		}

		public int TotalDurationMSecs { get; set; }

		public int AnimationDurationMSecs { get; set; }

		public int DelayMSecs { get; set; }

		public int StartPosition { get; set; }

		public int StartWidth { get; set; }

		public int EndPosition { get; set; }

		public int EndWidth { get; set; }

		public float[] CubicBezierControlPoints { get; set; } = {0.6f, 0.8f, 0.7f, 0.4f};

		public ProgressBar(IMainThreadDispatcher mainThreadDispatcher)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
		}

		/// <summary>
		/// Recomputes only when the scaled width changes; for example, ScreenWidth 800 with ratio
		/// 0.5 gives 400. _screenWidth starts at 0, so a first call whose scaled width is 0 leaves
		/// every parameter at its default.
		/// </summary>
		public void LayoutIfNeeded(LayoutInfo layoutInfo, float widthRatio = 1)
		{
			var screenWidth = (int) (layoutInfo.ScreenWidth*widthRatio);

			if (screenWidth == _screenWidth)
			{
				return;
			}

			_screenWidth = screenWidth;
			CalculateParameters();
		}

		/// <summary>
		/// The old tracker is unsubscribed first so it can no longer drive HasProgress. A null
		/// tracker leaves nothing subscribed and HasProgress false.
		/// </summary>
		private void SetProgressTracker(IProgressTracker newProgressTracker)
		{
			if (_progressTracker != null)
			{
				_progressTracker.ProgressChanged -= OnProgressChanged;
			}

			_progressTracker = newProgressTracker;

			if (_progressTracker != null)
			{
				_progressTracker.ProgressChanged += OnProgressChanged;
			}

			// Syncs HasProgress right away instead of waiting for the next ProgressChanged.
			UpdateProgress();
		}

		private void OnProgressChanged(object sender, ProgressChangedEventArgs eventargs)
		{
			UpdateProgress();
		}

		private void UpdateProgress()
		{
			HasProgress = _progressTracker?.HasProgress ?? false;
		}

		private int CalculateDurationByScreenWidth(int screenWidth)
		{
			// Width 500 gives 700, which is raised to 1000; width 1000 gives 1400.
			return System.Math.Max(1000, (int) (screenWidth*MSECS_PER_DP));
		}

		private void CalculateParameters()
		{
			TotalDurationMSecs = CalculateDurationByScreenWidth(_screenWidth);
			AnimationDurationMSecs = (int) (TotalDurationMSecs*0.8f);
			// Taken as the remainder so that delay plus animation equals the total despite
			// truncation. For width 1000: total 1400, animation 1120, delay 280.
			DelayMSecs = TotalDurationMSecs - AnimationDurationMSecs;

			StartWidth = (int) (_screenWidth*0.35f);
			// Width 1000 gives StartWidth 350 and StartPosition -350, then EndWidth 900 and
			// EndPosition 1000.
			StartPosition = -StartWidth;

			EndWidth = (int) (_screenWidth*0.9f);
			EndPosition = _screenWidth;

			// Unlike HasProgress, these notifications fire on the calling thread.
			OnPropertyChanged(nameof(AnimationDurationMSecs));
			OnPropertyChanged(nameof(DelayMSecs));
			OnPropertyChanged(nameof(StartWidth));
			OnPropertyChanged(nameof(StartPosition));
			OnPropertyChanged(nameof(EndWidth));
			OnPropertyChanged(nameof(EndPosition));
			OnPropertyChanged(nameof(TotalDurationMSecs));
		}

		public override void OnUnload()
		{
			base.OnUnload();

			// Going through the property unsubscribes from the tracker.
			ProgressTracker = null;
		}
	}

	public class NullProgressBar : IProgressBar
	{
		public bool HasProgress => false;

		public bool InBackground => false;

		public int TotalDurationMSecs => 0;

		public int AnimationDurationMSecs => 0;

		public int DelayMSecs => 0;

		public int StartPosition => 0;

		public int StartWidth => 0;

		public int EndPosition => 0;

		public int EndWidth => 0;

		/// <summary>
		/// Each read returns a new all-zero array.
		/// </summary>
		public float[] CubicBezierControlPoints => new float[4];

		/// <summary>
		/// The private constructor leaves Instance as the only object of this type.
		/// </summary>
		private NullProgressBar()
		{
		}

		public static IProgressBar Instance { get; } = new NullProgressBar();
	}
}
