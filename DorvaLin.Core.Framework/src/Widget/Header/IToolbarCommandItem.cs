/*
 * A toolbar command item that reports property changes. It has a command id, a highlight state, an
 * optional icon tint color and a flag for undetermined visibility, plus a RefreshState method.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Base.Resource;
using static DorvaLin.Core.Framework.Widget.Header.HeaderContentItem;

namespace DorvaLin.Core.Framework.Widget.Header {
    public interface IToolbarCommandItem : ICommandItem, INotifyPropertyChanged, IToolbarItem {

        string CommandId { get; }

        bool Highlighted { get; }

        Color? IconTintColor { get; }

        bool VisibilityIndeterminate { get; }


        void RefreshState();
    }
}
