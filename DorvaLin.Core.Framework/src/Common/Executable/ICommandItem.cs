/*
 * Bindable command entry carrying a caption, description, ICrossImage icon, RightIcon string, DSL
 * ButtonStyle, Enabled and Visibility flags, and the ICommand to run. Every member is read-only,
 * so changes to them can reach callers only through PropertyChanged.
 */
using System.ComponentModel;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.Framework.Common.Executable
{
    public interface ICommandItem : INotifyPropertyChanged
    {
        string Caption { get; }
        string Description { get; }

        ICrossImage Icon { get; }
        string RightIcon { get; }
        ButtonStyle Style { get; }

        bool Enabled { get; }
        bool Visibility { get; }

        ICommand ExecuteCommand { get; }
    }
}
