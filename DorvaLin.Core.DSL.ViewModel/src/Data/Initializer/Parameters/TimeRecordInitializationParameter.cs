/*
 * Holds an optional start date and time, fixed at construction, as the input for initializing a
 * time record.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Parameters
{
    public class TimeRecordInitializationParameter
    {
        public System.DateTime? Start {get;}

        public TimeRecordInitializationParameter(System.DateTime? start)
        {
            Start = start;
        }
    }
}
