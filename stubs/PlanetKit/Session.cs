// Stand-in for the native media SDK and its cloud (not rebuilt): no network, no media.
// It answers the wrapper (PlanetKitAPI) as a session on this machine would: a dialled call
// waits for answer and connects; an incoming call is verified and connects on accept; a conference
// joins with the local user as its only peer; requests succeed and report back through the
// wrapper's native result callbacks; statistics are those of an idle session.
// Events are raised in order on a thread of their own, as the native SDK raises them on its own.
namespace PlanetKit.Sdk
{
    public sealed unsafe class Session
    {
        /// <summary>EDisconnectReason.PLNK_DISCONNECT_REASON_NORMAL.</summary>
        private const int DisconnectReasonNormal = 1001;

        private static readonly object s_queueLock = new();
        private static Task s_queueTail = Task.CompletedTask;

        private readonly object m_lock = new();
        private readonly HashSet<string> m_peers = new();
        private readonly string m_myId;
        private string m_peerId;
        private bool m_verified;
        private bool m_connected;
        private bool m_ended;

        public Session(string myId)
        {
            m_myId = myId;
        }

        private bool IsConnected { get { lock (m_lock) return m_connected; } }

        public event Action WaitAnswer;
        public event Action Verified;
        public event Action Connected;
        public event Action<int> Disconnected;
        /// <summary>Peer ids that joined and left the room.</summary>
        public event Action<string[], string[]> PeersUpdated;

        /// <summary>Dials the peer: the cloud accepts the call, the peer answers.</summary>
        public void Dial(string peerId)
        {
            m_peerId = peerId;
            Post(() => WaitAnswer?.Invoke());
            Post(() => Connect(peerId));
        }

        /// <summary>Verifies an incoming call from the peer, with the call parameter the host got.</summary>
        public void Verify(string peerId)
        {
            m_peerId = peerId;
            Post(() =>
            {
                lock (m_lock) m_verified = true;
                Verified?.Invoke();
            });
        }

        /// <summary>Accepts a verified incoming call; false before it is verified or after it ended.</summary>
        public bool Accept()
        {
            lock (m_lock)
            {
                if (!m_verified || m_ended)
                    return false;
            }
            Post(() => Connect(m_peerId));
            return true;
        }

        /// <summary>Joins a room in which the local user is the only peer.</summary>
        public void Join(string roomId)
        {
            Post(() =>
            {
                if (!Connect(m_myId))
                    return;
                PeersUpdated?.Invoke(new[] { m_myId }, Array.Empty<string>());
            });
        }

        /// <summary>The media path takes a moment to come up, as it does over a network.</summary>
        private const int ConnectDelayMs = 300;

        private bool Connect(string peerId)
        {
            Thread.Sleep(ConnectDelayMs);
            lock (m_lock)
            {
                if (m_ended)
                    return false;
                m_connected = true;
                m_peers.Add(peerId);
            }
            Connected?.Invoke();
            return true;
        }

        /// <summary>Ends the session; the disconnect comes back with the normal reason.</summary>
        public void End()
        {
            lock (m_lock)
            {
                if (m_ended)
                    return;
                m_ended = true;
                m_connected = false;
                m_peers.Clear();
            }
            Post(() => Disconnected?.Invoke(DisconnectReasonNormal));
        }

        /// <summary>
        /// A request answered through a native result callback
        /// (void(void* userData, bool result), cdecl): it succeeds while the session is connected.
        /// </summary>
        public void Request(IntPtr resultCallback, IntPtr userData)
        {
            bool result = IsConnected;
            Post(() => ((delegate* unmanaged[Cdecl]<void*, byte, void>)resultCallback)((void*)userData, result ? (byte)1 : (byte)0));
        }

        /// <summary>
        /// A subgroup request answered through a native callback
        /// (void(void* buffer, bool result, int failReason, void* userData), cdecl).
        /// Fail reason 3 is "not connected".
        /// </summary>
        public void RequestSubgroup(IntPtr resultCallback, IntPtr userData)
        {
            bool result = IsConnected;
            Post(() => ((delegate* unmanaged[Cdecl]<void*, byte, int, void*, void>)resultCallback)(null, result ? (byte)1 : (byte)0, result ? 0 : 3, (void*)userData));
        }

        /// <summary>Sends short data to a peer, or to every peer when peerId is null.</summary>
        public bool SendShortData(string peerId, string type, string data)
        {
            lock (m_lock)
                return m_connected && !string.IsNullOrEmpty(type) && data != null && (peerId == null || m_peers.Contains(peerId));
        }

        /// <summary>Statistics of an idle session: nothing sent or received.</summary>
        public SessionStatistics GetStatistics()
        {
            lock (m_lock)
                return m_connected ? new SessionStatistics() : null;
        }

        private static void Post(Action action)
        {
            lock (s_queueLock)
                s_queueTail = s_queueTail.ContinueWith(_ => action(), TaskScheduler.Default);
        }
    }

    public sealed class SessionStatistics
    {
        public uint Bps;
        public uint LatencyMs;
        public uint JitterMs;
        public float LossRate;
        public uint VideoReceivers;
    }
}
