/*
 * Wraps a view object as a caption-style command item. Its caption is the object's view-name
 * field, and its command runs the supplied async action with that object. All other properties are
 * constants.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarViewCommandItem : ICommandItem, INotifyPropertyChanged
    {
        public string Caption { get; }

        public string Description => string.Empty;

        public ICrossImage Icon => null;

        public string RightIcon => string.Empty;

        public ButtonStyle Style => ButtonStyle.CAPTION;

        public bool Enabled => true;

        public bool Visibility => true;

        public ICommand ExecuteCommand { get; }

        public CalendarViewCommandItem(IViewObject viewObject, Func<IViewObject, Task> action)
        {
            Caption = viewObject.GetField<string>(FieldNames.ViewObject.ViewName);
            // The lambda captures the view object, so every execution awaits the action with the
            // same object.
            ExecuteCommand = new AsyncCommand(async () =>
            {
                await action(viewObject);
            });
        }

        /// <summary>
        /// Subscriptions are discarded because no property changes after construction, so there is
        /// never anything to raise.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
            }
            remove
            {
            }
        }
    }
}
