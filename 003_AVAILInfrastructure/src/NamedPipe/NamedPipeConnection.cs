using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Common.Logging;
using Newtonsoft.Json;

namespace AVAIL.NamedPipe
{
    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message);

    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection);

    public delegate void PipeExceptionEventHandler(Exception exception);

    /// <summary>
    /// One open pipe. Each message travels as a 4-byte little-endian length followed by the
    /// message as UTF-8 JSON. A reader thread raises ReceiveMessage for every message that
    /// arrives; PushMessage queues a message for the writer thread. When either side fails or the
    /// other end closes, the connection closes and raises Disconnected once.
    /// </summary>
    public class NamedPipeConnection<TRead, TWrite>
    {
        private static readonly ILog LOG = LogManager.GetLogger("AVAIL.NamedPipe");

        private readonly PipeStream _stream;
        private readonly BlockingCollection<TWrite> _writeQueue = new BlockingCollection<TWrite>();
        private int _isClosed;

        public event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;

        public event ConnectionEventHandler<TRead, TWrite> Disconnected;

        public event PipeExceptionEventHandler Error;

        public NamedPipeConnection(int id, string name, PipeStream stream)
        {
            Id = id;
            Name = name;
            _stream = stream;
        }

        public int Id { get; }

        public string Name { get; }

        public bool IsConnected => _isClosed == 0 && _stream.IsConnected;

        public void Open()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = $"{Name} reader" }.Start();
            new Thread(WriteLoop) { IsBackground = true, Name = $"{Name} writer" }.Start();
        }

        public void PushMessage(TWrite message)
        {
            if (_isClosed == 0)
            {
                _writeQueue.Add(message);
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _isClosed, 1) != 0)
            {
                return;
            }

            _writeQueue.CompleteAdding();
            try
            {
                _stream.Dispose();
            }
            catch (Exception e)
            {
                LOG.Debug(e);
            }

            Disconnected?.Invoke(this);
        }

        private void ReadLoop()
        {
            try
            {
                var lengthBuffer = new byte[4];
                while (_isClosed == 0)
                {
                    if (!ReadExactly(lengthBuffer))
                    {
                        break;
                    }

                    var data = new byte[BitConverter.ToInt32(lengthBuffer, 0)];
                    if (!ReadExactly(data))
                    {
                        break;
                    }

                    var message = JsonConvert.DeserializeObject<TRead>(Encoding.UTF8.GetString(data));
                    ReceiveMessage?.Invoke(this, message);
                }
            }
            catch (Exception e)
            {
                if (_isClosed == 0)
                {
                    Error?.Invoke(e);
                }
            }

            Close();
        }

        private void WriteLoop()
        {
            try
            {
                foreach (var message in _writeQueue.GetConsumingEnumerable())
                {
                    var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
                    var lengthBuffer = BitConverter.GetBytes(data.Length);
                    _stream.Write(lengthBuffer, 0, lengthBuffer.Length);
                    _stream.Write(data, 0, data.Length);
                    _stream.Flush();
                }
            }
            catch (Exception e)
            {
                if (_isClosed == 0)
                {
                    Error?.Invoke(e);
                }
            }

            Close();
        }

        /// <summary>
        /// False when the other end closed the pipe before the buffer was filled.
        /// </summary>
        private bool ReadExactly(byte[] buffer)
        {
            var offset = 0;
            while (offset < buffer.Length)
            {
                var read = _stream.Read(buffer, offset, buffer.Length - offset);
                if (read == 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }
    }
}
