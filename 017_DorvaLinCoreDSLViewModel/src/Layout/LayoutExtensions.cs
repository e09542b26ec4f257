using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Layout
{
    public static class LayoutExtensions
    {
        /// <summary>
        /// Medium and Expanded give 3 columns, Compact gives 2, and Small or any unknown value
        /// gives 1.
        /// </summary>
        public static int GetAllowedColumnCount(this DisplayClass displayClass)
        {
            switch (displayClass)
            {
                case DisplayClass.Medium:
                case DisplayClass.Expanded:
                    return 3;
                case DisplayClass.Compact:
                    return 2;
                case DisplayClass.Small:
                default:
                    return 1;
            }
        }
    }
}
