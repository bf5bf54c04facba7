// Stand-in for the phone's keyboard: standard input, read one line at a time by the host's command loop
// and by dialogs (Acr.UserDialogs stand-in) alike; it tells which thread is waiting for a line, so the
// host does not read a line that a dialog on the main thread is waiting for.
using System.IO;
using System.Threading;

namespace PhoneHost
{
    public sealed class InputReader : TextReader
    {
        private static Thread _readingThread;
        private readonly TextReader _inner;
        private readonly object _lock = new object();

        public InputReader(TextReader inner)
        {
            _inner = inner;
        }

        /// <summary>The thread blocked in ReadLine now, or null.</summary>
        public static Thread ReadingThread => Volatile.Read(ref _readingThread);

        public override string ReadLine()
        {
            lock (_lock)
            {
                Volatile.Write(ref _readingThread, Thread.CurrentThread);
                try { return _inner.ReadLine(); }
                finally { Volatile.Write(ref _readingThread, null); }
            }
        }
    }
}
