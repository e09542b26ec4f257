using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    //
    // Summary:
    //     Handler that always returns NULL. Used for rendering empty product data (placeholder for
    //     empty product data(-positions) for first render.
    internal sealed class NullFieldHandler : IFieldHandler
    {
        private static NullFieldHandler _instance;

        public static NullFieldHandler Instance {
            get { return _instance ?? (_instance = new NullFieldHandler()); }
        }

        /// <summary>
        /// Never assigned, so always null.
        /// </summary>
        public FieldInputState? InputStateOverride { get; }

        public bool IsLocked(IFieldHandlerField field)
        {
            return false;
        }

        public FieldRight GetRight(IFieldHandlerField field)
        {
            return FieldRight.NoRight;
        }

        public T GetValue<T>(IFieldHandlerField field)
        {
            // default is null for reference types but 0 or false for value types, so numeric
            // fields read as 0.
            return default;
        }

        /// <summary>
        /// Writes are dropped; GetValue still returns default.
        /// </summary>
        public void SetValue<T>(IFieldHandlerField field, T value)
        {
            // no-op
        }
    }
}
