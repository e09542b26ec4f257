/*
 * Base for state items that listen to a source lazily: the first Changed subscription calls
 * RegisterListener, and removing the last handler calls UnregisterListener, so subclasses follow
 * their source only while someone listens. NotifyChange relays to whichever handlers are current.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using System;
	using System.Linq;

	public abstract class WebAppDynamicStateItemBase : IWebAppDynamicStateItem
	{
		bool _listenerRegistered;

		EventHandler _changeAction;

		public event EventHandler Changed 
		{ 
			add 
			{
				if (!_listenerRegistered)
				{
					RegisterListener();
					_listenerRegistered = true;
				}

				_changeAction += value;
			}
			remove 
			{
				_changeAction -= value;

				if (_listenerRegistered)
				{
					// A null delegate means no handlers remain after the removal.
					if (_changeAction == null || !_changeAction.GetInvocationList().Any())
					{
						UnregisterListener();
						_listenerRegistered = false;
					}
				}
			}
		}
		
		protected abstract void RegisterListener();
		
		protected abstract void UnregisterListener();

		protected void NotifyChange()
		{
			_changeAction?.Invoke(this, EventArgs.Empty);
		}
		
		public virtual void Unload()
		{
			
		}
	}
}
