/*
 * Backend error with a fixed message saying dependent data objects cannot be saved offline, with
 * no inner exception.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class DependentEditNotPossibleException : BackendException
    {
        public DependentEditNotPossibleException() : base("You cannot save dependentDataObjects offline")
        {
        }
    }
}
