using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Form and field scripts (023 on Jint, 018's Scripting) behind the licence check: the seed's task form in edit mode
    /// has two edit event scripts and a scripted field.
    /// </summary>
    public class FrameworkScriptingFormTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public FrameworkScriptingFormTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// A new task opened through the app's link runs the form's edit events when the form opens: the first sets the
        /// status, the second fails on the empty subject, which is logged, and the form still opens; its scripted field
        /// shows the value computed from the record, with the status the event set.
        /// </summary>
        [Fact]
        public void OpeningANewTaskRunsTheEditEventsAndShowsTheScriptedValue()
        {
            var data = Directory.CreateTempSubdirectory("gw-scripts-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "link gw-mobile://type/TASK/new", "New task (open)");
                var log = Directory.GetFiles(data, "app.log", SearchOption.AllDirectories).Single();
                Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(log).Contains("ERROR FormEventExecutor Failed executing form event."), TimeSpan.FromSeconds(30)));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
