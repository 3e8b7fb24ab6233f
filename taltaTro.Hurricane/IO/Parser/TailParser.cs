using System;
using System.IO;
using System.Text;
using System.Threading;

namespace taltaTro.Hurricane.IO.Parser
{
    /// <summary>
    /// Follows one file like "tail -f": while enabled, the file is polled and the bytes appended
    /// since the last read are raised once through OnChange.
    /// </summary>
    public class TailParser
    {
        public delegate void Change(byte[] buffer, string text);

        public event Change OnChange;

        private const int PollInterval = 100;

        private readonly string _fileName;
        private readonly object _lock = new object();
        private readonly Timer _timer;
        private bool _isEnabled;
        private long _position;

        /// <summary>
        /// The file need not exist yet; a missing file counts as empty.
        /// </summary>
        public TailParser(string fileName)
        {
            _fileName = fileName;
            _timer = new Timer(Poll, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Enabling starts at the current end of the file, so what it already holds is not raised.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                lock (_lock)
                {
                    if (_isEnabled == value)
                        return;

                    _isEnabled = value;
                    if (_isEnabled)
                    {
                        _position = GetFileLength();
                        _timer.Change(PollInterval, Timeout.Infinite);
                    }
                }
            }
        }

        private long GetFileLength()
        {
            var fileInfo = new FileInfo(_fileName);
            return fileInfo.Exists ? fileInfo.Length : 0;
        }

        /// <summary>
        /// The timer is rearmed only after a poll has finished, so polls never overlap. A read or
        /// handler that fails loses only that chunk; the next poll goes on.
        /// </summary>
        private void Poll(object state)
        {
            try
            {
                var buffer = ReadAppendedBytes();
                if (buffer != null && OnChange != null)
                {
                    OnChange(buffer, Encoding.Default.GetString(buffer));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (_lock)
                {
                    if (_isEnabled)
                        _timer.Change(PollInterval, Timeout.Infinite);
                }
            }
        }

        private byte[] ReadAppendedBytes()
        {
            lock (_lock)
            {
                if (!_isEnabled)
                    return null;

                var length = GetFileLength();
                // A file that got shorter was replaced or truncated, so it is read from its start.
                if (length < _position)
                    _position = 0;
                if (length == _position)
                    return null;

                // FileShare.ReadWrite lets the game keep writing while the file is read.
                using (var stream = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Seek(_position, SeekOrigin.Begin);
                    var buffer = new byte[length - _position];
                    var read = 0;
                    int count;
                    while (read < buffer.Length && (count = stream.Read(buffer, read, buffer.Length - read)) > 0)
                    {
                        read += count;
                    }
                    _position += read;
                    if (read < buffer.Length)
                        Array.Resize(ref buffer, read);
                    return read == 0 ? null : buffer;
                }
            }
        }
    }
}
