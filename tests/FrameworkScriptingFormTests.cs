using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Form and field scripts (023 on Jint, 018's Scripting) behind the licence check: the seed's task form in edit mode
    /// has two edit event scripts and a scripted field.
    /// </summary>
    [Collection("Behind the licence check")]
    public class FrameworkScriptingFormTests
    {
        private readonly BehindLicenceSession _session;

        public FrameworkScriptingFormTests(BehindLicenceSession session)
        {
            _session = session;
        }

        /// <summary>
        /// A new task opened through the app's link runs the form's edit events when the form opens: the first sets the
        /// status, the second fails on the empty subject, which is logged, and the form still opens; its scripted field
        /// shows the value computed from the record, with the status the event set.
        /// </summary>
        [Fact]
        public void OpeningANewTaskRunsTheEditEventsAndShowsTheScriptedValue()
        {
            _session.Host.Deliver(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("gw-mobile://type/TASK/new")).AddCategory(Intent.CategoryBrowsable));

            ScriptedStringFieldViewModel summary = null;
            Assert.True(SpinWait.SpinUntil(() => (summary = Forms().SelectMany(form => Widgets(form.RootWidget)).OfType<ScriptedStringFieldViewModel>().FirstOrDefault()) != null
                && summary.Value == "New task (open)", TimeSpan.FromSeconds(60)), "shown: " + summary?.Value);
            var log = Path.Combine(_session.AppData, "..", "logs", "app.log");
            Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(log).Contains("ERROR FormEventExecutor Failed executing form event."), TimeSpan.FromSeconds(10)));
        }

        private static IEnumerable<IFormViewModel> Forms()
        {
            var window = IOC.Resolve<IWindowManager>().Window;
            var frame = window?.CurrentTab?.CurrentFrame;
            var popup = (window?.Popup?.Content as IFormPopupContent)?.Container?.Form;
            return Enumerable.Range(0, frame?.ColumnCount ?? 0).Select(column => frame.GetFormContainer(column)?.Form).Append(popup).Where(form => form != null);
        }

        private static IEnumerable<WidgetViewModel> Widgets(WidgetViewModel widget)
        {
            return widget == null ? Enumerable.Empty<WidgetViewModel>()
                : new[] { widget }.Concat(((widget as IChildOwnerWidgetViewModel)?.Children ?? Enumerable.Empty<WidgetViewModel>()).SelectMany(Widgets));
        }
    }
}
