/*
 * An EditText that can be switched between editable and read-only at runtime through the Readonly
 * property. Going read-only hides the cursor, blocks the text selection action mode, adds an input
 * filter that keeps the current text, and wraps the key listener in one that swallows key events.
 * MakeEditable undoes each of these steps. SetText lowers the filter's PreventChanges flag around
 * the base call, so text set from code still applies while user edits are rejected.
 */
namespace DorvaLin.Android.Core.Views.Custom
{
	using System;
	using System.Linq;

	using global::Android.Content;
	using global::Android.Runtime;
	using global::Android.Text;
	using global::Android.Text.Method;
	using global::Android.Util;
	using global::Android.Views;
	using global::Android.Widget;

	using Java.Lang;

	using Boolean = System.Boolean;
	using Object = Java.Lang.Object;
	using String = Java.Lang.String;

	public class DorvaLinEditText: EditText
	{
		private Boolean _readonly;
		private ReadOnlyInputFilter _readOnlyInputFilter;

		public Boolean Readonly
		{
			get
			{
				return _readonly;
			}
			set
			{
				// Setting the same value returns early, so a repeated assignment does not add a
				// second ReadOnlyInputFilter.
				if (_readonly == value)
				{
					return;
				}

				_readonly = value;

				UpdateReadonlyState();
			}
		}

		protected DorvaLinEditText(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer) { }

		public DorvaLinEditText(Context context) 
			: base(context)
		{
			Init(context);
		}

		public DorvaLinEditText(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Init(context);
		}

		public DorvaLinEditText(Context context, IAttributeSet attrs, Int32 defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			Init(context);
		}

		public DorvaLinEditText(Context context, IAttributeSet attrs, Int32 defStyleAttr, Int32 defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			Init(context);
		}

		private void Init(Context context)
		{
			// With SaveEnabled off, the view does not save or restore its own instance state, so
			// its text is not brought back from that state.
			SaveEnabled = false;
		}

		private void UpdateReadonlyState()
		{
			if (_readonly)
			{
				MakeReadonly();
			}
			else
			{
				MakeEditable();
			}
		}

		private void MakeReadonly()
		{
			SetCursorVisible(false);
			// This callback returns false from OnCreateActionMode, which cancels the copy and
			// paste action mode.
			CustomSelectionActionModeCallback = new ReadOnlySelectionCallback();
			// The filter is kept in a field so SetText can switch it off and on.
			_readOnlyInputFilter = new ReadOnlyInputFilter();
			AddInputFilter(_readOnlyInputFilter);

			// The listener is wrapped only when one exists and is not already wrapped, because
			// MakeEditable unwraps just one level.
			if (KeyListener != null && !(KeyListener is ReadOnlyKeyListener))
			{
				KeyListener = new ReadOnlyKeyListener(KeyListener);
			}
		}

		private void MakeEditable()
		{
			SetCursorVisible(true);
			CustomSelectionActionModeCallback = null;
			// Every ReadOnlyInputFilter is removed by type, not only the instance held in the
			// field.
			RemoveInputFiltersOfType<ReadOnlyInputFilter>();
			_readOnlyInputFilter = null;

			var readOnlyKeyListener = KeyListener as ReadOnlyKeyListener;

			if (readOnlyKeyListener != null)
			{
				// This puts back the listener that was active before the field became read-only.
				KeyListener = readOnlyKeyListener.EditableKeyListener;
			}
		}

		public override void SetText(ICharSequence text, BufferType type)
		{
			// Filters also run on SetText, so with the flag left on a read-only field would keep
			// its old text. The finally block turns the flag back on even if the base call throws.
			if (_readOnlyInputFilter != null)
			{
				_readOnlyInputFilter.PreventChanges = false;
			}

			try
			{
				if (text == null)
				{
					base.SetText(new String(""), type);
				}
				else
				{
					base.SetText(text, type);
				}
			}
			finally
			{
				if (_readOnlyInputFilter != null)
				{
					_readOnlyInputFilter.PreventChanges = true;
				}
			}
		}

		public void AddInputFilter(IInputFilter inputFilter)
		{
			// Union drops a filter that is already present and keeps the existing order, adding
			// the new filter last.
			SetFilters(GetFilters().Union(new[] {inputFilter}).ToArray());
		}

		public void RemoveInputFiltersOfType<T>() where T: IInputFilter
		{
			SetFilters(GetFilters().Where(filter => !(filter is T)).ToArray());
		}

		/// <summary>
		/// Returning true from each key callback marks every key event as handled, so none of them
		/// edits the text. InputType still comes from the wrapped listener, so the keyboard type
		/// stays the same.
		/// </summary>
		public class ReadOnlyKeyListener : Object, IKeyListener
		{
			public IKeyListener EditableKeyListener { get; }

			public InputTypes InputType
			{
				get
				{
					return EditableKeyListener.InputType;
				}
			}

			public ReadOnlyKeyListener(IKeyListener editableKeyListener)
			{
				EditableKeyListener = editableKeyListener;
			}

			public void ClearMetaKeyState(View view, IEditable content, MetaKeyStates states) {}
			public bool OnKeyDown(View view, IEditable text, Keycode keyCode, KeyEvent e)
			{
				return true;
			}

			public bool OnKeyOther(View view, IEditable text, KeyEvent e)
			{
				return true;
			}

			public bool OnKeyUp(View view, IEditable text, Keycode keyCode, KeyEvent e)
			{
				return true;
			}
		}

		public class ReadOnlySelectionCallback : Object, ActionMode.ICallback
		{
			public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
			{
				return false;
			}

			public bool OnCreateActionMode(ActionMode mode, IMenu menu)
			{
				return false;
			}

			public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
			{
				return false;
			}

			public void OnDestroyActionMode(ActionMode mode){}
		}

		public class ReadOnlyInputFilter : Object, IInputFilter
		{
			public Boolean PreventChanges { get; set; } = true;

			public ICharSequence FilterFormatted(ICharSequence source, Int32 start, Int32 end, ISpanned dest, Int32 dstart, Int32 dend)
			{
				if (!PreventChanges)
				{
					return null;
				}

				// The replacement equals the replaced span of dest, so every edit swaps text for
				// itself. For example, typing at position 3 gives dstart = dend = 3 and an empty
				// replacement, so nothing is inserted. Returning null above accepts the change
				// unchanged.
				return new String(dest.Length() > 0 ? dest.SubSequence(dstart, dend) : "");
			}
		}
	}
}
