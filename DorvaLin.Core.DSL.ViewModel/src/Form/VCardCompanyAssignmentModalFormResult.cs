/*
 * Reports the choice made in a company assignment form; the constructor is private, so instances
 * come only from the two factory methods.
 */
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form
{
    /// <summary>
    /// Provides information about a apply company form's status after it has been closed modally.
    /// </summary>
    public sealed class VCardCompanyAssignmentModalFormResult : ModalFormResult
    {
        public string CompanyName { get; private set; }

        private VCardCompanyAssignmentModalFormResult(ModalFormResultType type) : base(type)
        {
        }

        /// <summary>
        /// Skipping yields a negative result, with CompanyName left null.
        /// </summary>
        public static VCardCompanyAssignmentModalFormResult CreateForSkip()
        {
            return new VCardCompanyAssignmentModalFormResult(ModalFormResultType.Negative);
        }

        /// <summary>
        /// Naming a company yields a positive result; CompanyName is set only here, through its
        /// private setter.
        /// </summary>
        public static VCardCompanyAssignmentModalFormResult CreateForNewCompany(string companyName)
        {
            return new VCardCompanyAssignmentModalFormResult(ModalFormResultType.Positive)
            {
                CompanyName = companyName
            };
        }
    }
}
