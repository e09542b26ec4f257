/*
 * Base class for a search-as-you-type query at type/address/uvz/search-as-you-type. The text given
 * to the constructor becomes the query parameter, and matches come back as a DataObjectList.
 */
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/address/uvz/search-as-you-type")]
    [QueryParameter("query", "{"+nameof(CompanyNameQuery)+"}")]
    public abstract class UvzCompanyNameSearchRestCallBase : XrmRestCall<DataObjectList>
    {
        public UvzCompanyNameSearchRestCallBase(string query)
        {
            CompanyNameQuery = query;
        }

        public string CompanyNameQuery { get; }
    }
}
