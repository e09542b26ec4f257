/*
 * Backend error with a fixed message saying a contact image cannot be saved offline.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class SavingContactImageNotPossibleException : BackendException
    {
        public SavingContactImageNotPossibleException() : base("Cannot save contact image offline")
        {
        }
    }
}
