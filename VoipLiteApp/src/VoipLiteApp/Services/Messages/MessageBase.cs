/*
 * Base for the app's messages: an AsyncRequestMessage whose reply is an object, carrying optional
 * text and an arbitrary object payload, both left null by the parameterless constructor.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace VoipLiteApp.Services.Messages
{
    public class MessageBase :  AsyncRequestMessage<object>
    {
        public object ObjectMessage { get; set; }
        public string Message { get; set; }

        public MessageBase()
        {

        }
        
        public MessageBase(string msg)
        {
            Message = msg;
        }
    }
}
