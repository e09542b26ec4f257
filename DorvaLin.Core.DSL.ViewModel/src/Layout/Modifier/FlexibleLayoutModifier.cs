using System;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
	[LayoutModifier]
	public class FlexibleLayoutModifier : LayoutModifierBase
	{
		private enum FrameType
		{
			Unknown,
			RecordFrame
		}

		/// <summary>
		/// New containers start hidden; OnLayoutFrame decides later whether they show.
		/// </summary>
		public override void OnCreateNewFormContainer(ILayoutableFrame frame, ILayoutableFormContainer formContainer)
		{
			formContainer.SetVisible(false);
		}

		public override void OnLayoutFrame(ILayoutableFrame frame, LayoutInfo layoutInfo)
		{
			// The main column must be set first, because frame type, ratios and visibility all
			// read MainColumn.
			SetMainColumn(frame);

			FrameType frameType = DetermineFrameType(frame);

			SetColumnRatios(frame, frameType);
			SetColumnVisibility(frame, frameType, layoutInfo);
		}

		private void SetMainColumn(ILayoutableFrame frame)
		{
			// With two or more columns the main one is column 1; a single-column frame uses column
			// 0.
			frame.SetMainColumn(frame.ColumnCount > 1 ? 1 : 0);
		}

		private void SetColumnRatios(ILayoutableFrame frame, FrameType frameType)
		{
			if (frame.ColumnCount != 2)
			{
				// Only supports 2-column frames
				return;
			}

			// For two columns, 1 - main gives the other index: main 1 gives secondary 0.
			int secondaryColumnIndex = 1 - frame.MainColumn;
			float mainColumnRatio;
			/*
			* If we have either:
			* a) a Record screen (opened directly with OpenRecord intent or indirecty from a List), i.e. we want to view the main object in full screen
			* b) a List screen (we are dealing with List App or a sub-List), i.e. we want to lay out with half-half ratio
			*/
			if ((frame.GetFormContainer(secondaryColumnIndex)?.Form?.RootWidget is IListViewModel)
			    || frameType == FrameType.RecordFrame)
			{
				// With 0.75 the main column takes three quarters and the secondary gets 0.25.
				mainColumnRatio = 0.75F;
			}
			/*
			* If we are dealing with a non-list root App with some sort of master-detail UI, we want to get things spaced out so
			* more navigation options are visible (this is the code path for Presales and similar).
			*/
			else
			{
				mainColumnRatio = 0.5F;
			}
			float secondaryColumnRatio = 1F - mainColumnRatio;

			for (int i = 0; i < frame.ColumnCount; i++) 
			{
				float ratio = i == frame.MainColumn ? mainColumnRatio : secondaryColumnRatio;
				frame.GetLayoutableFormContainer(i).SetRatio(ratio);
			}
		}

		private void SetColumnVisibility(ILayoutableFrame frame, FrameType frameType, LayoutInfo layoutInfo)
		{
			int allowedColumnCount = layoutInfo.DisplayClass.GetAllowedColumnCount();

			for (int columnNumber = 0; columnNumber < frame.ColumnCount; columnNumber++)
			{
				ILayoutableFormContainer formContainer = frame.GetLayoutableFormContainer(columnNumber);

				// Formcontainers are set visible when they have a form attached.
				formContainer.SetVisible(IsColumnVisible(frame, frameType, formContainer, columnNumber, allowedColumnCount));

				// Hidden containers load only in single-column frames.
				formContainer.SetShouldLoadWhenHidden(frame.ColumnCount == 1);
			}
		}

		private bool IsColumnVisible(IFrame frame, FrameType frameType, IFormContainer formContainer, int columnIndex, int allowedColumnCount)
		{
			// The main column always shows, even with no form; other columns need a form.
			if (formContainer.Form == null && columnIndex != frame.MainColumn)
			{
				return false;
			}

			if (columnIndex != frame.MainColumn)
			{
				// Example: main 1, secondary 0, it shows only if the display class allows at least
				// 2 columns.
				if (columnIndex < frame.MainColumn
				    && allowedColumnCount > columnIndex + 1)
				{
					return true;
				}
                    
				// Columns right of main show while their index is below the allowed count.
				return columnIndex > frame.MainColumn
				       && columnIndex < allowedColumnCount;
			}
			return true;
		}

		private FrameType DetermineFrameType(IFrame frame)
		{
			string intentId = frame.SourceIntent?.Id ?? String.Empty;
			if (intentId.Equals("smartdesign.base.OpenRecord")
				|| (intentId.Equals("smartdesign.base.OpenRecordWithList") && frame.ColumnCount > 1))
			{
				return FrameType.RecordFrame;
			}

			return FrameType.Unknown;
		}
	}
}
