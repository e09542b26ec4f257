/*
 * View model with visibility that validates itself asynchronously, returning a sequence of
 * ValidationIssue entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Common.Validation.Data
{
    public interface IValidatableViewModel : IViewModelWithVisibility
    {
        Task<IEnumerable<ValidationIssue>> ValidateAsync();
    }
}
