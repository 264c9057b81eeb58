/*
 * Receives encrypted messages from clients over one named pipe and passes each decrypted string to
 * the IVoipEvent delegate. Connect only records and checks the pipe name, Start runs
 * ServerProcessing on a background thread, and Stop clears the shared serviceStarted flag, which
 * the loop checks before each wait. The loop serves one client at a time: it waits for a client,
 * reads a whole message, disconnects, and then queues the decrypt and callback on the
 * "VoipMessageQueue" task queue, so a slow handler does not hold up the next client.
 */
using System;
using System.Collections;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteTransport.Services
{
    /// <summary>
    /// voip manager 에서 사용하는 Named Pipe Server 클래스
    /// </summary>
    public class NamedPipeServer
    {
        private readonly IVoipEvent _eventDelegate;

        private Thread _processingThread;

        private string _pipeName = "";

        private NamedPipeServerStream _pipeStream;

		/// <summary>
		/// Read by the processing thread only before each WaitForConnection, so clearing it does
		/// not end a wait that is already in progress.
		/// </summary>
		private bool serviceStarted;

        /// <summary>
        /// NamedPipeServer 생성자
        /// </summary>
        /// <param name="voipEvent"></param>
        public NamedPipeServer(IVoipEvent voipEvent)
        {
            _eventDelegate = voipEvent;
			serviceStarted = false;
			_processingThread = new Thread(() => ServerProcessing()) { IsBackground = true };
        }

        /// <summary>
        /// Connect to the named pipe
        /// </summary>
        /// <param name="pipeName"></param>
        /// <returns></returns>
        public bool Connect(string pipeName)
        {
            Logger.Write(LogLevel.DEBUG, $"NamedPipeServer Connect: {pipeName}");
            _pipeName = pipeName;

            if (string.IsNullOrEmpty(_pipeName))
            {
                Logger.Write(LogLevel.ERROR, $"NamedPipeServer invalid pipeName: {_pipeName}");
				return false;
			}

            return true;
        }

        public void Start()
        {
			if (string.IsNullOrEmpty(_pipeName))
			{
				Logger.Write(LogLevel.ERROR, $"NamedPipeServer invalid pipeName: {_pipeName}");
				return;
			}

			serviceStarted = true;
			if (!_processingThread.IsAlive)
			{
				// A thread that has finished cannot be started again, so after an earlier Start
				// and Stop a new thread is built; the unstarted one from the constructor is
				// started as it is.
				if (_processingThread.ThreadState != ThreadState.Unstarted)
				{
					_processingThread = new Thread(() => ServerProcessing()) { IsBackground = true };
				}
				_processingThread.Start();
			}
		}

        public void Stop()
        {
            serviceStarted = false;
			if (_processingThread.IsAlive)
			{
				// Waits at most 60 ms, and the stream is disposed afterwards even if the thread is
				// still blocked on it.
				_processingThread.Join(60);
			}

			_pipeStream?.Dispose();
			_pipeStream?.Close();
		}

		private void ServerProcessing()
        {
			try
			{
				// Up to 5 server instances of this name may exist. Message mode is what lets the
				// read loop below use IsMessageComplete. If creation fails, the thread ends and a
				// later Start builds a new one.
				_pipeStream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 5, PipeTransmissionMode.Message);
			}
			catch (Exception e)
			{
				Logger.Write(LogLevel.DEBUG, $"Exception: NamedPipeServerStream create error: {e}");
				return;
			}

			while (true)
            {
                if (!serviceStarted)
                {
                    break;
                }
                try
                {
                    _pipeStream.WaitForConnection();

                    var readByteArray = new ArrayList();
                    var buf = new byte[1024];
                    // Collects one message in chunks of up to 1024 bytes until the pipe reports it
                    // complete. For example, a 2500-byte message reads as 1024, 1024 and 452
                    // bytes, and only the bytes actually read are kept.
                    do
                    {
                        var readByteSize = _pipeStream.Read(buf, 0, buf.Length);
                        if (readByteSize < 1024)
                        {
                            var smallBuf = new byte[readByteSize];
                            Array.Copy(buf, smallBuf, readByteSize);
                            readByteArray.AddRange(smallBuf);
                        }
                        else
                        {
                            readByteArray.AddRange(buf);
                        }
                        buf = new byte[buf.Length];
                    } while (!_pipeStream.IsMessageComplete);

                    // Disconnecting before dispatch frees the instance for the next client while
                    // the message is handled on the queue.
                    _pipeStream.Disconnect();

                    VoipLiteUtilities.Service.TaskQueue.GetInstance("VoipMessageQueue").EnqueueTask(async () =>
					{
						await System.Threading.Tasks.Task.Run(() =>
						{
							// The ArrayList holds boxed bytes, so it is turned back into a byte
							// array before decryption.
							string decryptResult = Utilities.DecryptLogStr((byte[])readByteArray.ToArray(typeof(byte)));
							_eventDelegate?.OnVoipMessage(decryptResult);

							Logger.Write(LogLevel.INFO, $"Received a namedpipe message.");
							Logger.Write(LogLevel.DEBUG, "decryptResult=" + decryptResult);
						});
					});
				}
                catch (Exception e)
                {
                    // Failures are logged, the stream is disconnected, and the loop goes on to wait
                    // for the next client.
                    Logger.Write(LogLevel.DEBUG, $"Exception: NamedPipeServer; Content: {e}");
                    try
                    {
                        _pipeStream.Disconnect();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

    }
}
