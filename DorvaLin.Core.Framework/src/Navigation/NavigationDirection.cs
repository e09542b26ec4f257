/*
 * The direction of a history change that a history commit receives: forward, backward or replace.
 */
namespace DorvaLin.Core.Framework.Navigation
{
    public enum NavigationDirection
    {

        Forward,
        Backward,
        Replace

    }
}
