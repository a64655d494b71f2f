using System;
using System.IO.Pipes;
using System.Threading;
using Common.Logging;

namespace AVAIL.NamedPipe
{
    /// <summary>
    /// Connects to a named pipe server on this machine and exchanges messages of type T with it
    /// (see NamedPipeConnection for the wire format). With AutoReconnect, a lost connection is
    /// retried after AutoReconnectDelay milliseconds until Stop is called.
    /// </summary>
    public class NamedPipeClient<T>
    {
        private static readonly ILog LOG = LogManager.GetLogger("AVAIL.NamedPipe");

        /// <summary>
        /// How long one connection attempt waits for the server before it is retried.
        /// </summary>
        private const int CONNECT_TIMEOUT = 1000;

        private readonly string _pipeName;
        private readonly string _serverName;
        private readonly ManualResetEvent _connected = new ManualResetEvent(false);
        private NamedPipeConnection<T, T> _connection;
        private volatile bool _isStopping;
        private int _connectionCount;

        public event ConnectionMessageEventHandler<T, T> ServerMessage;

        public event ConnectionEventHandler<T, T> Disconnected;

        public event PipeExceptionEventHandler Error;

        public NamedPipeClient(string pipeName, string serverName = ".")
        {
            _pipeName = pipeName;
            _serverName = serverName;
        }

        public bool AutoReconnect { get; set; }

        /// <summary>
        /// Milliseconds between losing the connection and the next attempt.
        /// </summary>
        public int AutoReconnectDelay { get; set; }

        /// <summary>
        /// Starts connecting on a background thread; with waitForConnection the call returns only
        /// once the first connection is made.
        /// </summary>
        public void Start(bool waitForConnection)
        {
            _isStopping = false;
            new Thread(Run) { IsBackground = true, Name = $"{_pipeName} client" }.Start();
            if (waitForConnection)
            {
                _connected.WaitOne();
            }
        }

        public void Stop()
        {
            _isStopping = true;
            _connection?.Close();
        }

        /// <summary>
        /// Sends the message when connected; without a connection it is dropped.
        /// </summary>
        public void PushMessage(T message)
        {
            var connection = _connection;
            if (connection != null && connection.IsConnected)
            {
                connection.PushMessage(message);
            }
        }

        private void Run()
        {
            while (!_isStopping)
            {
                NamedPipeClientStream stream = null;
                try
                {
                    stream = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    stream.Connect(CONNECT_TIMEOUT);
                }
                catch (TimeoutException)
                {
                    stream?.Dispose();
                    continue;
                }
                catch (Exception e)
                {
                    stream?.Dispose();
                    LOG.Debug(e);
                    Error?.Invoke(e);
                    if (!AutoReconnect)
                    {
                        return;
                    }
                    Thread.Sleep(AutoReconnectDelay);
                    continue;
                }

                var disconnected = new ManualResetEvent(false);
                var connection = new NamedPipeConnection<T, T>(Interlocked.Increment(ref _connectionCount), _pipeName, stream);
                connection.ReceiveMessage += (c, message) => ServerMessage?.Invoke(c, message);
                connection.Error += exception => Error?.Invoke(exception);
                connection.Disconnected += c =>
                {
                    Disconnected?.Invoke(c);
                    disconnected.Set();
                };
                _connection = connection;
                connection.Open();
                _connected.Set();

                disconnected.WaitOne();
                _connected.Reset();

                if (!AutoReconnect || _isStopping)
                {
                    return;
                }
                Thread.Sleep(AutoReconnectDelay);
            }
        }
    }
}
