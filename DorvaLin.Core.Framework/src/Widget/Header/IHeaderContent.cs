/*
 * Content of a widget header: a title, an optional right-side icon and its visibility, a tap
 * command for the title, and overflow command items. ContentChanged reports changes through its
 * own delegate, which carries ContentChangedEventArgs.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Widget.Header {
    public delegate void ContentChangedEventHandler(object sender, ContentChangedEventArgs eventArgs);

    public interface IHeaderContent {

        string Title { get; }
        
        string TitleRightIcon { get; }
        
        bool TitleRightIconVisible { get; }
        
        ICommand TitleTapCommand { get; }
        
        IEnumerable<ICommandItem> OverflowItems { get; }
        
        event ContentChangedEventHandler ContentChanged;

    }
}
