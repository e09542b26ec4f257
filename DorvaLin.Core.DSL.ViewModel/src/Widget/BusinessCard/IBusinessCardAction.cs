using System.ComponentModel;
using System.Windows.Input;
namespace DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard
{
    /// <summary>
    /// Logic for an BusinessCard-Action in the cut area
    /// </summary>
    public interface IBusinessCardAction : INotifyPropertyChanged
    {
        /// <summary>
        /// The icon to display
        /// </summary>
        string Icon { get; }
        /// <summary>
        /// Should the action be visible?
        /// </summary>
        bool Visibility { get; }
        /// <summary>
        /// Should the action be enabled?
        /// </summary>
        bool Enabled { get; }
        /// <summary>
        /// The command to execute
        /// </summary>
        ICommand ExecuteCommand { get; }
        /// <summary>
        /// Called when the parent form was shown again. F.e. after a back navigation
        /// </summary>
        void OnShownAgain();
    }
}
