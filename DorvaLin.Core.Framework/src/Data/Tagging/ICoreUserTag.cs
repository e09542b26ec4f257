namespace DorvaLin.Core.Framework.Data.Tagging
{
    /// <summary>
    /// A tag of the user type, attached to a record by hand or set as a smart tag.
    /// </summary>
    public interface ICoreUserTag : ICoreTag
    {
    }
}
