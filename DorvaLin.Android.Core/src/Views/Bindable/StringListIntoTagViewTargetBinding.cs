/*
 * Fills a view group with one inflated tag view for each string of the bound list.
 */
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
	public class StringListIntoTagViewTargetBinding : MvxAndroidTargetBinding
	{
		public StringListIntoTagViewTargetBinding(object view) : base(view) { }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetType => typeof(ViewGroup);

        protected override void SetValueImpl(object target, object value)
		{
			var tags = value as IEnumerable<string>;

            if (!(target is ViewGroup view))
                return;

            // The group is cleared on every update, so a null value or one that is not a string
            // list leaves it empty.
            view.RemoveAllViews();

            if (tags == null)
                return;

            var inflater = LayoutInflater.From(view.Context);

			foreach (var tag in tags)
			{
				// Inflated without a parent, so AddView gives each tag the group's default layout
				// parameters.
				var tagLayout = inflater.Inflate(Resource.Layout.Widget_Field_Suggested_FlexBox_Tag, null);
				tagLayout.FindViewById<TextView>(Resource.Id.tagTextView).Text = tag;

                view.AddView(tagLayout);
			}
		}
	}
}
