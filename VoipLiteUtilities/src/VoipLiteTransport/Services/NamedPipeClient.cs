using System.IO.Pipes;
using System.Threading;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteTransport.Services
{
    /// <summary>
    /// 유져 어플리케이션 에서 사용하는 Named Pipe Client 클래스
    /// </summary>
    public class NamedPipeClient : TransportClient
    {
        /// <summary>
        /// Set by Connect before the sender thread starts; every send opens a new pipe by this
        /// name.
        /// </summary>
        private string _pipeName = "";

        private readonly Thread _processingThread;

        private readonly CancellationTokenSource cancel;

        private const int ConnectTimeout = 5000; // milliseconds

        /// <summary>
        /// NamedPipeClient 생성자
        /// </summary>
        public NamedPipeClient()
        {
            cancel = new CancellationTokenSource();
            // A background thread, so a blocked Take or pipe connect never keeps the process alive
            // at exit.
            _processingThread = new Thread(MsgProcessing) { IsBackground = true };
            _processingThread.TrySetApartmentState(ApartmentState.MTA);
            _processingThread.Priority = ThreadPriority.BelowNormal;
        }

        /// <summary>
        /// Connect to the named pipe
        /// </summary>
        /// <param name="pipeName"></param>
        /// <returns></returns>
        public bool Connect(string pipeName)
        {
            _pipeName = pipeName;
            try
            {
                if (!_processingThread.IsAlive)
                {
                    // The thread can run only once; a second Connect after it stops throws
                    // ThreadStateException, which is logged, and true is still returned.
                    _processingThread.Start(cancel.Token);
                }
            }
            catch (ThreadStateException e)
            {
                Logger.Write(LogLevel.ERROR, $"Namepipe client has exception: {e.Message}");
            }
            // Always true: no pipe is opened here, and pipe failures surface later on the sender
            // side.
            return true;
        }

        /// <summary>
        /// Cancel and join the transport thread
        /// </summary>
        public void CancelJoinTransportThread()
        {
            // Cancel first so the blocking Take in MsgProcessing wakes and the loop ends before
            // the join.
            cancel.Cancel();

            if (_processingThread.IsAlive)
            {
                // Waits at most 500 ms; sends already handed to worker tasks can still be running
                // after this returns.
                _processingThread.Join(500);
            }
        }

        /// <summary>
        /// Send the message to Named pipe server
        /// </summary>
        /// <param name="msg"></param>
        protected override void SendMessage(string msg)
        {
            using NamedPipeClientStream pipe = new NamedPipeClientStream(_pipeName);
            // A server with no waiting instance within the timeout fails this send with a
            // TimeoutException, so a host that isn't running holds no thread for good.
            pipe.Connect(ConnectTimeout);

            // The payload is encrypted as one buffer and written in a single call, so the server
            // reads it as one message.
            var encData = Utilities.EncryptLogStr(msg);
            pipe.Write(encData, 0, encData.Length);
        }
    }
}
