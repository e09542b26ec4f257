/*
 * An internal factory that produces a history manipulator for one tab within a parent window.
 */
namespace DorvaLin.Core.Framework.Layout.History
{
    internal interface IHistoryManipulatorFactory
    {

        IHistoryManipulator Create(IParentWindow parentWindow, IManipulableTab tab);

    }
}
