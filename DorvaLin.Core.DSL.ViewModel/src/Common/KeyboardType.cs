namespace DorvaLin.Core.DSL.ViewModel.Common
{
    public enum KeyboardType
    {
        /// <summary>
        /// Show a regular text input form
        /// </summary>
        Text,
        Integer,
        Decimal
    }
}
