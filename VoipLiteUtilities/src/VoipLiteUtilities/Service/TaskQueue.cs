/*
 * Runs asynchronous jobs one at a time, in submission order, for each named queue. GetInstance
 * hands back one shared TaskQueue per name. EnqueueTask adds a job under queueLock and schedules a
 * thread-pool check, which starts ProcessQueueAsync only if isProcessing shows no loop is running.
 * The loop awaits each job until the queue is empty, then clears the flag inside the same lock, so
 * a job added at that moment is either taken by the loop or starts a new one.
 */
using NeLo2API;
using VoipLiteUtilities.LogUtil;
using static VoipLiteUtilities.LogUtil.Logger;

namespace VoipLiteUtilities.Service
{
    public class TaskQueue
    {
        /// <summary>
        /// Every queue ever created stays in this map, keyed by name. Locking the map means
        /// concurrent callers with the same name get one instance.
        /// </summary>
        private static readonly Dictionary<string, TaskQueue> instances = new Dictionary<string, TaskQueue>();

        private readonly Queue<Func<Task>> taskQueue = new Queue<Func<Task>>();
        private readonly object queueLock = new object();
        private bool isProcessing;

        private TaskQueue()
        {
            // 생성자에서는 별도의 작업을 수행하지 않습니다.
        }

        public static TaskQueue GetInstance(string queueName)
        {
            lock (instances)
            {
                // A null name is folded into the empty-string queue, so all null callers share
                // that queue.
                if (queueName == null) 
                {
                    Write(LogLevel.ERROR, $"queueName is null, will use default name", ENeloErrorCode.ErrCode_None);
                    queueName = ""; // default str
                }

                if (!instances.TryGetValue(queueName, out var queue))
                {
                    queue = new TaskQueue();
                    instances.Add(queueName, queue);
                }
                return queue;
            }
        }

        /// <summary>
        /// Returns before the job runs. Job exceptions are logged by the loop and not passed back
        /// to the caller.
        /// </summary>
        public void EnqueueTask(Func<Task> taskFunc)
        {
            if (taskFunc == null)
            {
                Write(LogLevel.ERROR, "EnqueueTask with null function", ENeloErrorCode.ErrCode_None);
                return;
            }

            lock (queueLock)
            {
                taskQueue.Enqueue(taskFunc);
                Task.Run(() =>
                {
                    bool start = false;
                    lock (queueLock)
                    {
                        if (!isProcessing)
                        {
                            isProcessing = true;
                            start = true;
                        }
                    }
                    if (start)
                    {
                        ProcessQueueAsync(); // Start processing
                    }
                });
            }
        }

        private async Task ProcessQueueAsync()
        {
            while (true)
            {
                Func<Task> taskFunc;
                lock (queueLock)
                {
                    if (taskQueue.Count == 0)
                    {
                        isProcessing = false;
                        break;
                    }
                    taskFunc = taskQueue.Dequeue();
                }

                try
                {
                    await taskFunc();
                }
                catch (Exception ex)
                {
                    // 에러 로깅 또는 에러 핸들링
                    Write(LogLevel.ERROR, $"Error while processing task: {ex.Message}", ENeloErrorCode.ErrCode_None);
                }
            }
        }
    }
}
