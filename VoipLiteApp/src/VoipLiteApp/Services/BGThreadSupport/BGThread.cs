/*
 * Runs queued actions one at a time on one dedicated background thread, so callers can hand work
 * off without blocking. The constructor builds the thread and a bounded queue. Start launches the
 * loop with the shared cancellation token. Enqueue adds work without waiting, and Cancel or
 * CancelJoin stops the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Services.BGThreadSupport
{
    /** 앱 런타임에 대한 리소스 경쟁으로 인한 UI Blocking/Deadlock을 방지하기 위해 백그라운드 스레드를 지원한다 **/

    public class BGThread
    {
        /// <summary>
        /// Bound on pending actions: once 64 are waiting, Enqueue fails at once instead of blocking
        /// the caller.
        /// </summary>
        private const int _maximumActionQueueSize = 64;

        private readonly BlockingCollection<Action> queue;
        private readonly CancellationTokenSource    cancel;
        private readonly Thread                     handle;

        //스레드 생성
        public BGThread(ThreadPriority prio = ThreadPriority.BelowNormal, ApartmentState apst = ApartmentState.MTA)
        {
            cancel      = new CancellationTokenSource();
            queue       = new BlockingCollection<Action>(_maximumActionQueueSize);

            handle = new Thread(obj =>
            {
                // The loop runs only if Start passed a CancellationToken; any other argument ends
                // the thread immediately.
                if (obj is CancellationToken)
                {
                    var token = (CancellationToken) obj;

                    while (!token.IsCancellationRequested)
                        try
                        {
                            // Take blocks until an action arrives or the token is cancelled.
                            // Cancellation throws, the exception is logged below, and the while
                            // check then exits.
                            queue.Take(token)?.Invoke();
                        }
                        catch (Exception e)
                        {
                            Logger.Write(LogLevel.ERROR, "Exception: BGThread; Content: " + e.ToString());
                        }
                }
            });

            handle.IsBackground = true;
            handle.TrySetApartmentState(apst);
            handle.Priority     = prio;
        }

        //스레드 시작
        public void Start()
        {
            handle.Start(cancel.Token);
        }

        //작업 요청
        public bool Enqueue(Action a)
        {
            bool result = queue.TryAdd(a);

            if (!result)
            {
                Logger.Write(LogLevel.ERROR, "Cannot enqueue to BGThread Queue, Count: " + queue.Count);
                Logger.Write(LogLevel.ERROR, "Busy thread: " + handle?.ManagedThreadId);
            }

            return result;
        }

        //작업 취소
        public void Cancel()
        {
            cancel.Cancel();
        }

        //스레드 종료
        public void CancelJoin()
        {
            cancel.Cancel();

            // Waits at most 500 ms. An action still running past that keeps the thread alive, but
            // as a background thread it does not hold up process exit.
            if (handle.IsAlive)
                handle.Join(500);
        }
    }
}
