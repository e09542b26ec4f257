namespace DorvaLin.Core.Framework.Form
{
    /// <summary>
    /// Marks an extra parameter handed to a form through its form parameters.
    /// </summary>
    public interface IFormParameter
    {
    }
}
