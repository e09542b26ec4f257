/*
 * Holds the choice made when assigning a company to a business card. Either the assignment is
 * skipped, leaving CreateNewCompany false and CompanyName null, or a new company is created with
 * the given name.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation
{
    public class BusinessCardCompanyAssignmentResult
    {
        public bool CreateNewCompany { get; private set; }
        public string CompanyName { get; private set; }

        public static BusinessCardCompanyAssignmentResult CreateForSkipCompanyAssignment()
        {
            return new BusinessCardCompanyAssignmentResult();
        }

        public static BusinessCardCompanyAssignmentResult CreateForNewCompany(string companyName)
        {
            return new BusinessCardCompanyAssignmentResult() {CreateNewCompany = true, CompanyName = companyName};
        }
    }
}
