// Stand-in for the Android host API: android.animation.AnimatorInflater (animator XML resources: <set> and
// <objectAnimator> with propertyName, valueFrom/valueTo as floats, duration, startOffset), AnimatorSet.SetTarget (to
// its children, as Android's), and View.SetCameraDistance (kept; the host draws no 3D rotation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Animation
{
    public static class AnimatorInflater
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public static Animator LoadAnimator(Context context, int id)
        {
            var document = Android.Content.Res.ResourceTable.FileOf(id)
                ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return Create(document.Root);
        }

        static Animator Create(XElement element)
        {
            Animator animator;
            switch (element.Name.LocalName)
            {
                case "set":
                    // The stand-in's set runs its animators to their ends in order, so "together" and
                    // "sequentially" end alike.
                    var set = new AnimatorSet();
                    set.PlayTogether(element.Elements().Select(Create).ToArray());
                    animator = set;
                    break;
                case "objectAnimator":
                    var from = Float(element, "valueFrom");
                    var to = Float(element, "valueTo");
                    // Values are parsed only as floats, and valueType, interpolator, repeatCount
                    // and repeatMode are not read; Android also takes int and color values and
                    // applies those attributes.
                    animator = ObjectAnimator.OfFloat(null, (string)element.Attribute(XName.Get("propertyName", AndroidNs)),
                        from.HasValue ? new[] { from.Value, to ?? from.Value } : new[] { to ?? 0f });
                    break;
                default:
                    throw new Java.Lang.RuntimeException("Unknown animator name: " + element.Name.LocalName);
            }
            var duration = (string)element.Attribute(XName.Get("duration", AndroidNs));
            if (duration != null && !(animator is AnimatorSet))
            {
                animator.SetDuration(long.Parse(duration, CultureInfo.InvariantCulture));
            }
            var startOffset = (string)element.Attribute(XName.Get("startOffset", AndroidNs));
            if (startOffset != null)
            {
                animator.StartDelay = long.Parse(startOffset, CultureInfo.InvariantCulture);
            }
            return animator;
        }

        static float? Float(XElement element, string name)
        {
            var value = (string)element.Attribute(XName.Get(name, AndroidNs));
            return value == null ? (float?)null : float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        public float CameraDistance { get; private set; }

        public void SetCameraDistance(float distance) => CameraDistance = distance;
    }
}
