/*
 * Binds a toggle to one bit flag inside an enum-valued setting. Turning it on ORs the flag in and
 * turning it off takes it out. The toggle reads as on only when every bit of the flag is set.
 * Values pass through int, so TEnum must have int as its underlying type, or the unboxing cast
 * throws InvalidCastException.
 */
using System;
using DorvaLin.Core.Base.Setting;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Settings
{
	public class FlagToggleSettingViewModel<TEnum> : ToggleSettingViewModelBase
	{
		private readonly ISetting<TEnum> _setting;
		private readonly int _flagValueToSet;

		public FlagToggleSettingViewModel(TEnum flagValueToSet, ISetting<TEnum> setting)
		{
			_flagValueToSet = EnumToValue(flagValueToSet);
			_setting = setting;
		}

		protected override bool LoadSettingValue()
		{
			return HasFlag();
		}

		protected override void StoreSettingValue(bool value)
		{
			if (value)
			{
				AddFlag();
			}
			else
			{
				RemoveFlag();
			}
		}

		private bool HasFlag()
		{
			return (EnumToValue(_setting.Value) & _flagValueToSet) == _flagValueToSet;
		}

		private void AddFlag()
		{
			_setting.Value = ValueToEnum(EnumToValue(_setting.Value) | _flagValueToSet);
		}

		private void RemoveFlag()
		{
			if (!HasFlag())
			{
				return;
			}

			// Subtraction clears the flag only because HasFlag has just confirmed that all of its
			// bits are set. For example, value 0b0111 minus flag 0b0101 gives 0b0010.
			_setting.Value = ValueToEnum(EnumToValue(_setting.Value) - _flagValueToSet);
		}

		private int EnumToValue(TEnum enumValue)
		{
			return (int) (object) enumValue;
		}

		private TEnum ValueToEnum(int value)
		{
			return (TEnum)Enum.ToObject(typeof(TEnum), value);
		}
	}
}
