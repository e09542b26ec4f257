/*
 * Value type bundling three writability flags: editing disabled, deletion disabled, and backend
 * writability ignored. The presets cover common combinations, two of them internal, and Combine
 * merges several overrides into one.
 */
namespace DorvaLin.Core.Framework.Data {
	public readonly struct CoreDataObjectWritabilityOverride {
		/// <summary>
		/// default(CoreDataObjectWritabilityOverride) has all three flags false, the same values as
		/// None.
		/// </summary>
		public static CoreDataObjectWritabilityOverride None { get; } = new CoreDataObjectWritabilityOverride(false, false, false);
		public static CoreDataObjectWritabilityOverride DisableDeletion { get; } = new CoreDataObjectWritabilityOverride(false, true, false);
		public static CoreDataObjectWritabilityOverride DisableEditingAndDeletion { get; } = new CoreDataObjectWritabilityOverride(true, true, false);
		internal static CoreDataObjectWritabilityOverride IgnoreBackendWritableAndAllowEditing { get; } = new CoreDataObjectWritabilityOverride(false, true, true);
		internal static CoreDataObjectWritabilityOverride IgnoreBackendWritableAndAllowEditingAndDeletion { get; } = new CoreDataObjectWritabilityOverride(false, false, true);

		/// <summary>
		/// Each flag is ORed over all inputs, so any input that sets a flag sets it in the result;
		/// an empty call gives all false, like None. Example: DisableDeletion plus
		/// IgnoreBackendWritableAndAllowEditing gives editing allowed, deletion disabled, backend
		/// ignored.
		/// </summary>
		public static CoreDataObjectWritabilityOverride Combine(params CoreDataObjectWritabilityOverride[] writabilityOverrides) {
			var editingDisabled = false;
			var deletionDisabled = false;
			var backendDisabledWritableIgnored = false;
			foreach (var writabilityOverride in writabilityOverrides) {
				editingDisabled |= writabilityOverride.EditingDisabled;
				deletionDisabled |= writabilityOverride.DeletionDisabled;
				backendDisabledWritableIgnored |= writabilityOverride.BackendDisabledWritableIgnored;
			}
			// When both editing and deletion are disabled, the ignore flag is cleared; for
			// example, DisableEditingAndDeletion with
			// IgnoreBackendWritableAndAllowEditingAndDeletion ORs to true, true, true and ends as
			// true, true, false.
			if (editingDisabled && deletionDisabled) {
				backendDisabledWritableIgnored = false;
			}
			return new CoreDataObjectWritabilityOverride(editingDisabled, deletionDisabled, backendDisabledWritableIgnored);
		}

		public bool EditingDisabled { get; }
		public bool DeletionDisabled { get; }
		internal bool BackendDisabledWritableIgnored { get; }

		private CoreDataObjectWritabilityOverride(bool editingDisabled, bool deletionDisabled, bool backendDisabledWritableIgnored) {
			EditingDisabled = editingDisabled;
			DeletionDisabled = deletionDisabled;
			BackendDisabledWritableIgnored = backendDisabledWritableIgnored;
		}
	}
}
