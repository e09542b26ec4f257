using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Initialization;
using DorvaLin.CrossApp.gW.Configuration;
using LorleRix.Backend;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Authentication;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Server.Configuration;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The metadata loading of the login (018's MetadataInitializer over GwBackend on the app's backend session)
    /// against the CRM server replacement.
    /// </summary>
    [Collection("024 ServerFeatureSet")]
    public class CrmServerS6Tests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public CrmServerS6Tests(CrmServerFixture server)
        {
            _server = server;
        }

        private sealed class ServerController : IHttpSessionController, IRestSessionController
        {
            public ServerController(Uri address, IHttpAuthentication authentication)
            {
                Endpoint = new HttpEndpoint(address.Host, address.Port, address.Scheme, authentication);
            }

            public HttpEndpoint Endpoint { get; }

            public Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri) => Task.FromResult(HttpFailureResolution.Fail);

            public Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri, LorleRix.Backend.Http.ServerCertificates.ServerCertificate serverCertificate) => Task.FromResult(HttpFailureResolution.Fail);

            public bool Supports(RestApi restApi) => restApi == RestApi.Default;

            public string GetPath(RestApi restApi) => restApi == RestApi.Default ? "/genesisrest.svc/" : null;
        }

        /// <summary>
        /// The types get the server's metadata together with the appointments' sync info and the address fields
        /// that contact persons share with their organisation (both only logged when they fail).
        /// </summary>
        [Fact]
        public async Task Metadata_at_login_gives_appointments_their_sync_info_and_addresses_the_fields_contacts_share()
        {
            var backendSession = new BackendSession(new HttpSessionFactory(new ManagedHttpExecutorFactory()),
                new RestSessionFactory(new StaticProductKeyProvider("GENERAL", "DEVICE", "2.1")));
            var controller = new ServerController(_server.ServerAddress, new BasicAuthentication("anna", "anna-secret"));
            backendSession.Setup(controller, controller);
            var serverFeatureSet = new ServerFeatureSet(new GwServerConfiguration(), backendSession);
            IOnlineBackend backend = new GwBackend(backendSession, null, null, null, null, serverFeatureSet, null, null);
            await backend.CheckLogin();
            backendSession.Metadata.ServerVersion = await backend.GetServerVersionInformation();

            var repository = new ObjectTypeDefinitionRepository();
            repository.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Address, ObjectTypeNames.Appointment });
            await new MetadataInitializer(repository, backend, serverFeatureSet, backendSession, new GwObjectTypeNameConfiguration(null)).InitializeAsync();

            var appointment = repository.ResolveByObjectTypeName(ObjectTypeNames.Appointment);
            Assert.NotNull(appointment.SyncInfo);
            Assert.Equal(ObjectTypeNames.Appointment, appointment.SyncInfo.DataObjectType);
            Assert.False(string.IsNullOrEmpty(appointment.SyncInfo.ETag));
            var address = repository.ResolveByObjectTypeName(ObjectTypeNames.Address);
            Assert.NotNull(address.Fields[(FieldName)"TOWN"].AddressFieldRelation);
            Assert.True(address.Fields[(FieldName)"TOWN"].AddressFieldRelation.Synchronized);
            Assert.False(address.Fields[(FieldName)"TOWN"].AddressFieldRelation.EditableForContacts);
            Assert.Null(address.Fields[(FieldName)"NAME"].AddressFieldRelation);
        }
    }
}
