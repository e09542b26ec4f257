/*
 * Shows an ICrossPageWithControlContent. Setup reads the page from the binding context, applies
 * its preferred orientation and background colour, loads a LinearLayout host, and passes
 * CreateControls to ControlFactory.ExecuteForActivity. The page's elements are cached in a static
 * dictionary by activity id. So when the activity is stopped without finishing and then restarted,
 * Setup adds the same control instances again instead of asking the page for new ones. A stop that
 * does not finish marks reusable children for reuse and detaches them; a finishing stop drops the
 * cache entry and unloads them. Either way the page and container fields are cleared, and
 * OnRestart fills them again through Setup.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Android.Core.Activities
{
	[Activity(Exported = false, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize | ConfigChanges.Orientation | ConfigChanges.ScreenLayout)]
	public sealed class PageWithControlContentActivity : PageActivityBase
    {
        /// <summary>
        /// Keyed by ActivityId; an entry outlives a non-finishing OnStop and is removed only when
        /// the activity finishes.
        /// </summary>
        private static readonly Dictionary<string, CrossPageElement[]> PageElements = new Dictionary<string, CrossPageElement[]>();

        private ICrossPageWithControlContent _page;
        
        private LinearLayout _elementContainer;

        protected override void Setup()
        {
            if (!((BindingContext as Cirrious.CrossCore.Core.IMvxDataConsumer)?.DataContext is ICrossPageWithControlContent page))
            {
                Finish();
                return;
            }

            _page = page;

            // Default, and any value not listed in the switch, leaves RequestedOrientation
            // unchanged.
            SetPreferredOrientation(_page.PreferredOrientation);

            _elementContainer = LayoutInflater.Inflate(Resource.Layout.Activity_CrossPageHost, null) as LinearLayout;
            if (_elementContainer != null)
            {
                // BackgroundColor is nullable; null keeps the background from the layout.
                if (_page.BackgroundColor != null)
                {
                    _elementContainer.SetBackgroundColor(_page.BackgroundColor.Value.ToAndroidColor());
                }
            }
            SetContentView(_elementContainer);

            ControlFactory.ExecuteForActivity(this, CreateControls);
        }

        private void SetPreferredOrientation(CrossPreferredDeviceOrientation preferredOrientation)
        {
            switch (preferredOrientation)
            {
                case CrossPreferredDeviceOrientation.Default:
                    break;
                case CrossPreferredDeviceOrientation.Portrait:
                    RequestedOrientation = ScreenOrientation.Portrait;
                    break;
                case CrossPreferredDeviceOrientation.PortraitUpsideDown:
                    RequestedOrientation = ScreenOrientation.ReversePortrait;
                    break;
                case CrossPreferredDeviceOrientation.PortraitAny:
                    RequestedOrientation = ScreenOrientation.SensorPortrait;
                    break;
                case CrossPreferredDeviceOrientation.LandscapeLeft:
                    RequestedOrientation = ScreenOrientation.Landscape;
                    break;
                case CrossPreferredDeviceOrientation.LandscapeRight:
                    RequestedOrientation = ScreenOrientation.ReverseLandscape;
                    break;
                case CrossPreferredDeviceOrientation.LandscapeAny:
                    RequestedOrientation = ScreenOrientation.SensorLandscape;
                    break;
                case CrossPreferredDeviceOrientation.Any:
                    RequestedOrientation = ScreenOrientation.FullSensor;
                    break;
            }
        }

        private void CreateControls()
        {
            foreach (var pageElement in GetPageElements())
            {
                if (pageElement.Control is View view)
                    _elementContainer.AddView(view, -1, CreateLayoutParams(pageElement.VerticalSizing));
            }
        }

        private IReadOnlyCollection<CrossPageElement> GetPageElements()
        {
            var activityId = ActivityId;
            // For example, the first Setup for id A calls CreateContent and stores the array;
            // after a stop and OnRestart, Setup finds A and reuses those controls.
            if (PageElements.TryGetValue(activityId, out var pageElements))
                return pageElements;

            // ToArray builds the content once, so later restarts do not enumerate CreateContent
            // again.
            pageElements = _page.CreateContent().ToArray();
            PageElements[activityId] = pageElements;
            return pageElements;
        }

        private LinearLayout.LayoutParams CreateLayoutParams(CrossPageElementSizing verticalSizing)
        {
            // Wrap gives full width and content height. Any other sizing gives height 0 with
            // weight 1, so those elements share the space left over. For example, two such
            // elements with 600 px left get 300 px each.
            if (verticalSizing == CrossPageElementSizing.Wrap)
            {
                return new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            }

            return new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 1.0f);
        }

        protected override void OnStop()
        {
			// _page is null when Setup returned early or OnStop already ran, so there is nothing
			// to clean up.
			if (_page == null)
			{
				base.OnStop();
				return;
			}

            var activityId = ActivityId;
            if (IsFinishing)
            {
                if (!string.IsNullOrEmpty(activityId))
                {
                    PageElements.Remove(activityId);
                }

                // The activity is ending and its controls will not be shown again, so reusable
                // children are unloaded.
                GetReusableChildren().ForEach(child => child.Unload());
            }
            else
            {
                GetReusableChildren().ForEach(child => child.EnableReusing());

                // Detaching the views lets the cached controls be added to the new container that
                // Setup loads on restart, because a view with a parent cannot be added elsewhere.
                _elementContainer?.RemoveAllViews();
            }

            _page = null;
            _elementContainer = null;

            base.OnStop();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // OnStop cleared _page and _elementContainer, so Setup loads the host again and adds
            // the cached controls back.
            Setup();
        }

        private IEnumerable<IConditionalReusableView> GetReusableChildren()
        {
            // Yields nothing when no container exists.
            if (_elementContainer == null)
                yield break;

            for (var i = 0; i < _elementContainer.ChildCount; i++)
            {
                if (_elementContainer.GetChildAt(i) is IConditionalReusableView view)
                    yield return view;
            }
        }
    }
}
