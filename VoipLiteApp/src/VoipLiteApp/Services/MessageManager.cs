/*
 * Wraps the container's IMessenger in a lazily created shared instance and exposes static
 * register, unregister and send calls on it. Send hands delivery to the thread pool and returns at
 * once, while the other send methods run the registered handlers on the caller's thread before
 * returning.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Composition;
using PlanetKitAPI;
using Voip.Services.VOIP;

namespace VoipLiteApp.Services
{
    /// <summary>
    /// 메시지 전달을 관리하는 클래스
    /// - extern 메소드를 호출할 수 없는 클래스, MsgType 등 제약이 있는 경우에 사용합니다.
    /// - [비동기]상대 스레드에서 동작시키고 하던 일 끝내고싶으면 Send사용, 기다렸다가 처리하고 싶으면 SendOnCurrentThread 사용
    /// </summary>
    public class MessageManager
    {
        static MessageManager _instance = null;
        static readonly object _messageManagerLock = new object();

        readonly CommunityToolkit.Mvvm.Messaging.IMessenger _msg = Ioc.Default.GetService<IMessenger>()!;

        public MessageManager()
        {}

        static MessageManager GetInstance()
        {
            // The lock makes creation happen once even when the first calls come from several
            // threads together.
            lock (_messageManagerLock)
            {
                if (_instance == null) _instance = new MessageManager();
                return _instance;
            }
        }

        public static void Register<MessageType>(object recipient, MessageHandler<object, MessageType> handler)
            where MessageType : class
        {
            // Checking first means a repeat registration of the same recipient for the same
            // message type is skipped and keeps the first handler.
            if (!GetInstance()._msg.IsRegistered<MessageType>(recipient))
            {
                GetInstance()._msg.Register<MessageType>(recipient, handler);
            }
        }

        public static void Unregister<MessageType>(object recipient)
            where MessageType : class
        {
            GetInstance()._msg.Unregister<MessageType>(recipient);
        }

        public static void UnregisterAll(object recipient)
        {
            GetInstance()._msg.UnregisterAll(recipient);
        }

        public static void Send<MessageType>(MessageType message)
            where MessageType : class
        {
            // The caller does not wait or get a result; handlers run on a pool thread, so handlers
            // that touch UI objects must dispatch to the UI thread, and two Sends may be handled
            // in either order.
            Task.Run(() => { GetInstance()._msg.Send<MessageType>(message); });
        }

        public static void MyMethod<MessageType>(MessageType message)
            where MessageType : class
        {
             GetInstance()._msg.Send<MessageType>(message);
        }

        public static void SendVideoFrame(SVideoFrame message)
        {                       
            GetInstance()._msg.Send<SVideoFrame>(message); // 비디오 프레임 전달시에는 전용으로 전달
        }

        /// <summary>
        /// Returns the message after every handler has run, so handlers can write a reply into it
        /// for the caller.
        /// </summary>
        public static MessageType SendOnCurrentThread<MessageType>(MessageType message)
            where MessageType : class
        {
            return GetInstance()._msg.Send<MessageType>(message);
        }
    }
}
