/*
 * Base for clients that send messages to a VoIP host. PostMessage wraps a string in a numbered,
 * timestamped VoipMessage and adds it to a blocking queue. MsgProcessing, run on a subclass's
 * thread, takes each message and sends it on its own task. The string SendMessage does nothing
 * here; a subclass such as NamedPipeClient supplies the transport.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteTransport.Services
{
    /// <summary>
    /// 유져 어플리케이션 에서 사용하는 Named Pipe Client 클래스
    /// </summary>
    public class TransportClient
    {
        private int _msgId;

        /// <summary>
        /// 메시지를 전송한다.
        /// </summary>
        /// <param name="msg">전송 문자열</param>
        protected virtual void SendMessage(string msg)
        {
        }

        /// <summary>
        /// Message 전송
        /// </summary>
        /// <param name="msg">전송 문자열</param>
        /// <param name="action">operation action</param>
        /// <returns></returns>
        public bool PostMessage(string msg, string action)
        {
            // Ids start at 0 and rise by one per post. The timestamp is local time written as
            // year, month, day, hour, minute, second and four digits of fraction.
            var message = new VoipMessage()
            {
                MsgId = _msgId++,
                Data = msg,
                Timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff"),
                Action = action
            };

            // Waits up to 1000 ms to add; on false the message is dropped and the caller gets
            // false.
            bool result = _msgQueue.TryAdd(message, 1000);
            if (!result)
            {
                Logger.Write(LogLevel.ERROR, $"TransportClient Queue full: _msgQueue.Count={_msgQueue.Count} action={action}");
            }
            else
            {
                Logger.Write(LogLevel.INFO, $"Posted namedpipe Msg: action=" + action);
            }
            Logger.Write(LogLevel.DEBUG, $"msg=" + msg);
            return result;
        }

        /// <summary>
        /// Message 전송
        /// </summary>
        /// <param name="msg">VoIP 메시지</param>
        public void SendMessage(VoipMessage msg)
        {
            var sendMessage = JsonSerializer.Serialize(msg, new JsonSerializerOptions { IncludeFields = true });

            // Calls the virtual string overload; if it throws, the exception leaves this method
            // and the "Sent" line is not logged.
            SendMessage(sendMessage);
            Logger.Write(LogLevel.INFO, $"Sent namedpipe Msg: {sendMessage}");
        }

		protected void MsgProcessing(object o)
        {
            if (o is CancellationToken token)
            {
                // When the token is cancelled, Take throws OperationCanceledException, which is
                // caught and logged; the loop condition then ends the thread. Each send runs on
                // its own task, so messages can reach the server in a different order than they
                // were posted.
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        var msg = _msgQueue.Take(token);
                        
                        System.Threading.Tasks.Task.Run(() =>
                        {
							SendMessage(msg);
						});
                    }
                    catch (Exception e)
                    {
                        Logger.Write(LogLevel.DEBUG, $"Exception: TransportClient; Content: {e}");
                    }
                }
            }
        }

        protected readonly BlockingCollection<VoipMessage> _msgQueue = new BlockingCollection<VoipMessage>();
    }
}
