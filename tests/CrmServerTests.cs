using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Authentication;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Synchronization;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The CRM server replacement (stubs/CrmServer), started here on 127.0.0.1 and a free port, or
    /// the one CRM_SERVER_URL names when .ci/run started it.
    /// </summary>
    public sealed class CrmServerFixture : IAsyncLifetime
    {
        private WebApplication _app;

        public Uri ServerAddress { get; private set; }

        public async Task InitializeAsync()
        {
            var configured = Environment.GetEnvironmentVariable("CRM_SERVER_URL");
            if (!string.IsNullOrEmpty(configured))
            {
                ServerAddress = new Uri(configured);
                return;
            }

            _app = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await _app.StartAsync();
            ServerAddress = new Uri(_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
        }

        public async Task DisposeAsync()
        {
            if (_app != null)
            {
                await _app.StopAsync();
                await _app.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// Part 024's REST client (RestSession over HttpSession and the HttpClient executor) against the
    /// CRM server replacement, reached through the address a person would type at login.
    /// </summary>
    public class CrmServerTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public CrmServerTests(CrmServerFixture server)
        {
            _server = server;
        }

        private IRestSession Login(string userName, string password)
        {
            var endpoint = new HttpEndpoint(_server.ServerAddress.Host, _server.ServerAddress.Port, _server.ServerAddress.Scheme, new BasicAuthentication(userName, password));
            var httpSession = new HttpSessionFactory(new ManagedHttpExecutorFactory()).Create(endpoint);
            return new RestSessionFactory(new StaticProductKeyProvider("GENERAL", "DEVICE", "2.1")).Create(RestApi.Xrm, "/genesisrest.svc/", httpSession);
        }

        private sealed class TestSyncId : ISyncId
        {
            public string Id { get; set; }
            public string DeviceId { get; set; }
            public string AppVersionId => "2.1";
            public string DossierLastUpdate => null;
            public ISet<SyncFeature> Features => null;
            public IReadOnlyCollection<ObjectTypeName> DossierObjectTypes => null;
        }

        [Fact]
        public async Task Client_logs_in_creates_a_record_and_finds_it_in_a_query()
        {
            var session = Login("anna", "anna-secret");
            await session.ExecuteAsync(new LoginRestCall());

            var name = "Lindqvist-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var address = new DataObject("ADDRESS");
            address.SetField("NAME", name);
            address.SetField("TOWN", "Leipzig");
            var created = await session.ExecuteAsync(new CreateDataObjectRestCall(address));

            Assert.NotNull(created.Entity.GGUID);
            var found = await session.ExecuteAsync(new QueryRestCall
            {
                Query = "SELECT NAME, TOWN, 'ADDRESS' AS OBJECT_TYPE_FOR_CUSTOM_QUERY FROM ADDRESS WHERE NAME = '" + name + "'"
            });
            var row = Assert.Single(found.Entity.Objects);
            Assert.Equal(created.Entity.GGUID.ToString(), row.GetField<string>("GGUID"));
            Assert.Equal("Leipzig", row.GetField<string>("TOWN"));
        }

        [Fact]
        public async Task Wrong_password_gives_the_login_error()
        {
            var session = Login("anna", "not-her-password");

            await Assert.ThrowsAsync<UnauthenticatedException>(() => session.ExecuteAsync(new LoginRestCall()));
        }

        [Fact]
        public async Task Changed_record_comes_back_changed_and_in_the_next_synchronization()
        {
            var session = Login("ben", "ben-secret");
            var syncId = new TestSyncId { Id = Guid.NewGuid().ToString("N"), DeviceId = Guid.NewGuid().ToString("N") };
            await session.ExecuteAsync(new InitializeSynchronizationRestCall(syncId, SyncType.Full));
            await session.ExecuteAsync(new AcknowledgeActionsToSynchronization(syncId, null));

            var task = new DataObject("TASK");
            task.SetField("KEYWORD", "Order spare parts");
            var created = await session.ExecuteAsync(new CreateDataObjectRestCall(task));
            var stored = (await session.ExecuteAsync(new GetDataObjectRestCall("TASK", created.Entity.GGUID.ToString()))).Entity;
            stored.SetField("KEYWORD", "Order spare parts today");
            await session.ExecuteAsync(new UpdateDataObjectRestCall(stored));

            var reread = (await session.ExecuteAsync(new GetDataObjectRestCall("TASK", created.Entity.GGUID.ToString()))).Entity;
            Assert.Equal("Order spare parts today", reread.GetField<string>("KEYWORD"));
            // The first read's version is now out of date, so an update made on it is refused.
            await Assert.ThrowsAsync<IncorrectETagException>(() => session.ExecuteAsync(new UpdateDataObjectRestCall(stored)));

            var configuration = await session.ExecuteAsync(new StartSynchronizationRestCall(syncId, SyncType.Quick));
            var operations = (await session.ExecuteAsync(new RequestActionsFromSynchronizationRestCall(syncId, 1))).Entity.Operations
                .OfType<DataObjectSyncOperation>().ToList();

            Assert.True(configuration.Entity.State.MaxJournalId > 0);
            var operation = Assert.Single(operations, op => op.RecordId == created.Entity.GGUID.ToString());
            Assert.Equal(SyncOperationType.Create, operation.OperationType);
            Assert.Equal("Order spare parts today", operation.DataObject.GetField<string>("KEYWORD"));
        }
    }
}
