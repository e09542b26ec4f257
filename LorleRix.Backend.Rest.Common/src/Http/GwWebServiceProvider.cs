/*
 * Provider whose default web service is a new GwWebService on each CreateDefault call, so those
 * calls use the genesisrest.svc base path.
 */
using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http 
{
    // ReSharper disable once InconsistentNaming
    public class GwWebServiceProvider : IWebServiceProvider 
    {
        public IWebService CreateDefault() 
        {
            return new GwWebService();
        }
    }
}
