using System;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A name kept in upper case, so that names differing only in letter case compare equal.
    /// </summary>
    public class UpperCaseString
    {
        private readonly string _value;

        public UpperCaseString(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            _value = value.ToUpperInvariant();
        }

        public static explicit operator UpperCaseString(string value)
        {
            return value == null ? null : new UpperCaseString(value);
        }

        public static bool operator ==(UpperCaseString left, UpperCaseString right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UpperCaseString left, UpperCaseString right)
        {
            return !Equals(left, right);
        }

        public bool Contains(string value)
        {
            return _value.Contains(value.ToUpperInvariant());
        }

        /// <summary>
        /// Equal only to a T holding the same name, so a field name never equals a type name.
        /// </summary>
        protected bool Equals<T>(object other) where T : UpperCaseString
        {
            return other is T otherName && string.Equals(_value, ((UpperCaseString)otherName)._value, StringComparison.Ordinal);
        }

        protected int GetWrappedStringHashCode()
        {
            return _value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals<UpperCaseString>(obj);
        }

        public override int GetHashCode()
        {
            return GetWrappedStringHashCode();
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
