namespace DryIoc.Messages
{
    /// <summary>
    /// Marks a message whose handlers answer with an R (the part of DryIoc's message types that
    /// IMessageHandler names).
    /// </summary>
    public interface IMessage<out R>
    {
    }
}
