/*
 * Defers actions on an IHtmlFrameContent until one is assigned: Execute runs an action at once if
 * Content is set and otherwise queues it, and assigning a different Content runs the queue in
 * order, then clears it.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Widget.Web;
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
	public class ContentActionScheduler
	{
		public IHtmlFrameContent Content
		{
			private get
			{
				return _content;
			}
			set
			{
				if (_content == value)
				{
					return;
				}
				_content = value;
				ExecutePendingActions();
			}
		}

		private readonly IList<Action<IHtmlFrameContent>> _queuedContentActions = new List<Action<IHtmlFrameContent>>();
		private IHtmlFrameContent _content;

		public void Execute(Action<IHtmlFrameContent> contentAction)
		{
			if (Content != null)
			{
				contentAction?.Invoke(Content);
				return;
			}

			_queuedContentActions.Add(contentAction);
		}

		private void ExecutePendingActions()
		{
			foreach (var action in _queuedContentActions)
			{
				action?.Invoke(Content);
			}

			// Clearing after the loop keeps replayed actions from running a second time.
			_queuedContentActions.Clear();
		}
	}
}
