using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Layout
{
    public static class LayoutExtensions
    {
        /// <summary>
        /// Large and XLarge give 3 columns, Medium gives 2, and Small or any unknown value
        /// gives 1.
        /// </summary>
        public static int GetAllowedColumnCount(this DisplayClass displayClass)
        {
            switch (displayClass)
            {
                case DisplayClass.Large:
                case DisplayClass.XLarge:
                    return 3;
                case DisplayClass.Medium:
                    return 2;
                case DisplayClass.Small:
                default:
                    return 1;
            }
        }
    }
}
