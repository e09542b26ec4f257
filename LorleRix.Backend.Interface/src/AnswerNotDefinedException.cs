/*
 * Sealed backend exception raised with an empty message and no inner exception.
 */
namespace LorleRix.Backend.Interface
{
    public sealed class AnswerNotDefinedException : BackendException
    {
        public AnswerNotDefinedException() : base(string.Empty, null)
        {
        }
    }
}
