using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Any extensible Field
    /// 
    /// A) Notes: Is notable to return a value via a Task (Navigation)
    /// B) It is better to model changes via PropertyChanged, Life Datetime, Dates 
    ///     - since we will be locked after first access
    ///         - data is the same 
    /// 
    /// Equality: Equatable on reference
    /// Null: not nullable
    /// 
    /// </summary>
    public interface IExtensibleFieldViewModel : IFieldViewModel
    {
        /// <summary>
        /// A not owning reference
        /// 
        /// The other object is reference counted. Is configured for large object comparison
        /// 
        /// ValidationIssues
        /// Provides informations about the state, validation state
        /// </summary>
        IProgressTracker ProgressTracker { get; }

        /// <summary>
        /// Adds behavior to the field without deriving a new field type.
        /// </summary>
        void RegisterExtension(IFieldWidgetExtension extension);
        /// <summary>
        /// A null position adds the button at the end of the list.
        /// </summary>
        void AddActionButton(FieldActionButtonViewModel actionButton, int? insertPosition = null);
        
        /// <summary>
        /// Each issue that is added should be removed again with RemoveValidationIssue using the
        /// same issue.
        /// </summary>
        void AddValidationIssue(Framework.Common.Validation.Data.ValidationIssue validationIssue);
        void RemoveValidationIssue(Framework.Common.Validation.Data.ValidationIssue validationIssue);
    }
}
