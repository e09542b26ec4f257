using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using LorleRix.DomainEntity;
using Newtonsoft.Json.Linq;
using Xunit;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// TortaVel's participant list: a user chosen as participant goes to the server as a PARTICIPANT row with full access (the
    /// right the selector offered the owners for, and what every other participant of this version gets), not as "no access".
    /// </summary>
    public class DslViewModelS6GuessesTests
    {
        [Fact]
        public void ChosenParticipantIsSentWithFullAccess()
        {
            var decision = new TortaVelPermissionDecision(null);
            var (delayedExecutors, delayedFake) = Fake.Fake<VelreRa.Util.IDelayedExecutorFactory>.Create();
            delayedFake.Answers["CreateDelayedExecutor"] = args => Fake.Fake<VelreRa.Util.IDelayedExecutor>.Create().Instance;
            var participants = new TortaVelParticipantsViewModel(null, null, null, null, null, null, new TortaVelPermissionValidator(decision, null), null,
                decision, null, null, delayedExecutors, null, null, null);
            var user = new UserObject { GGUID = (GUID) "0123456789ABCDEF0123456789ABCDEF", DisplayName = "Anna" };

            var row = JObject.FromObject(participants.CreatePermissionFor(new PermissionSelectorItemViewModel(user, false, null)));

            Assert.Equal("PARTICIPANT", (string) row["ROLE"]);
            Assert.Equal((int) DataObjectTypePermission.FULL_ACCESS, (int) row["ACCESSRIGHT"]);
            Assert.Equal((int) participants.AccessRight.PermissionRight, (int) row["ACCESSRIGHT"]);
        }
    }
}
