// Stand-in for MediaInfoLib, the classic MediaInfo .NET wrapper (MediaInfoDLL.cs) over the native
// library libmediainfo (Debian package libmediainfo0v5, file libmediainfo.so.0). It calls the real
// library through P/Invoke; only the members the analyse helpers use. On Linux the wide-char
// MediaInfo_* functions take and return wchar_t*, which is UTF-32 there, so strings are marshalled
// by hand as UTF-32 with a null terminator.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaInfoLib
{
    /// <summary>Kind of stream, numbered as libmediainfo's MediaInfo_stream_C.</summary>
    public enum StreamKind
    {
        General = 0,
        Video = 1,
        Audio = 2,
        Text = 3
    }

    /// <summary>One libmediainfo handle: open a file, then read its streams' fields.</summary>
    public class MediaInfo
    {
        private const string Library = "libmediainfo.so.0";

        // MediaInfo_info_C: what to answer (Text = the value) and what the parameter names (Name).
        private const int InfoKindName = 0;
        private const int InfoKindText = 1;

        // size_t(-1): "all streams of that kind" for MediaInfo_Count_Get.
        private static readonly UIntPtr AllStreams = new UIntPtr(ulong.MaxValue);

        private static readonly Encoding WideEncoding = new UTF32Encoding(bigEndian: !BitConverter.IsLittleEndian, byteOrderMark: false);

        private static readonly object LocaleLock = new object();

        private static bool _localeSet;

        private readonly NativeHandle _handle;

        /// <summary>
        /// Creates a libmediainfo handle. The flag told the original wrapper which native build to load;
        /// here there is one library, libmediainfo.so.0, so it does not change anything.
        /// Throws <see cref="DllNotFoundException"/> when the library is not installed.
        /// </summary>
        public MediaInfo(bool is64Bits)
        {
            _handle = MediaInfo_New();
            if (_handle.IsInvalid)
            {
                throw new InvalidOperationException("MediaInfo: MediaInfo_New returned no handle");
            }

            SetUtf8FileNames(_handle);
        }

        /// <summary>Sets or reads a library option, e.g. "Info_Version".</summary>
        public string Option(string option)
        {
            NativeHandle handle = Handle();
            string value = FromWide(MediaInfo_Option(handle, ToWide(option), ToWide(string.Empty)));
            GC.KeepAlive(handle);
            return value;
        }

        /// <summary>Opens a file; 1 when libmediainfo could open it, 0 otherwise.</summary>
        public int Open(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            return (int)MediaInfo_Open(Handle(), ToWide(fileName)).ToUInt64();
        }

        /// <summary>Closes the file that is open (the handle stays usable for another file).</summary>
        public void Close()
        {
            if (_handle.IsInvalid || _handle.IsClosed)
            {
                return;
            }

            MediaInfo_Close(_handle);
        }

        /// <summary>Number of streams of that kind in the file that is open.</summary>
        public int Count_Get(StreamKind streamKind)
        {
            return (int)MediaInfo_Count_Get(Handle(), (int)streamKind, AllStreams).ToUInt64();
        }

        /// <summary>The value of a field (e.g. "Width", "Format", "Language") of one stream; empty when unknown.</summary>
        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            if (streamNumber < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(streamNumber));
            }

            NativeHandle handle = Handle();
            string value = FromWide(MediaInfo_Get(handle, (int)streamKind, new UIntPtr((uint)streamNumber), ToWide(parameter), InfoKindText, InfoKindName));
            GC.KeepAlive(handle);
            return value;
        }

        /// <summary>The text report of the file that is open.</summary>
        public string Inform()
        {
            NativeHandle handle = Handle();
            string value = FromWide(MediaInfo_Inform(handle, UIntPtr.Zero));
            GC.KeepAlive(handle);
            return value;
        }

        /// <summary>
        /// After a native crash the handle's state cannot be trusted: forget it without calling the
        /// library again (neither MediaInfo_Close nor MediaInfo_Delete). Close() then does nothing.
        /// </summary>
        public void CleanUpAfterAccessViolationException()
        {
            _handle.SetHandleAsInvalid();
        }

        // libmediainfo turns the wide file name into bytes with wcstombs, i.e. by the C library's LC_CTYPE,
        // which is "C" (ASCII) in a .NET process: a name with "é" would not be found. .NET itself gives file
        // names to the system as UTF-8, so once per process LC_CTYPE is set, through libmediainfo's
        // "setlocale_LC_CTYPE" option, to the environment's locale and then to C.UTF-8 (a name that does
        // not exist leaves the former in place).
        private static void SetUtf8FileNames(NativeHandle handle)
        {
            lock (LocaleLock)
            {
                if (_localeSet)
                {
                    return;
                }

                MediaInfo_Option(handle, ToWide("setlocale_LC_CTYPE"), ToWide(string.Empty));
                MediaInfo_Option(handle, ToWide("setlocale_LC_CTYPE"), ToWide("C.UTF-8"));
                _localeSet = true;
            }
        }

        // The SafeHandle itself goes to the native calls: the marshaller keeps it alive and open meanwhile.
        private NativeHandle Handle()
        {
            if (_handle.IsInvalid || _handle.IsClosed)
            {
                throw new ObjectDisposedException(nameof(MediaInfo));
            }

            return _handle;
        }

        private static byte[] ToWide(string value)
        {
            value = value ?? string.Empty;
            byte[] bytes = new byte[WideEncoding.GetByteCount(value) + 4];
            WideEncoding.GetBytes(value, 0, value.Length, bytes, 0);
            return bytes;
        }

        // Copies the library's answer at once: it points into the handle's own buffer, which the next call
        // overwrites (the callers keep the handle alive until it is copied).
        private static string FromWide(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
            {
                return string.Empty;
            }

            int length = 0;
            while (Marshal.ReadInt32(pointer, length * 4) != 0)
            {
                length++;
            }

            byte[] bytes = new byte[length * 4];
            Marshal.Copy(pointer, bytes, 0, bytes.Length);
            return WideEncoding.GetString(bytes);
        }

        /// <summary>Owns the native handle: MediaInfo_Delete when collected, unless it was set invalid.</summary>
        private sealed class NativeHandle : SafeHandle
        {
            // Made by the marshaller for MediaInfo_New's answer.
            private NativeHandle()
                : base(IntPtr.Zero, ownsHandle: true)
            {
            }

            public override bool IsInvalid
            {
                get { return handle == IntPtr.Zero; }
            }

            protected override bool ReleaseHandle()
            {
                MediaInfo_Delete(handle);
                return true;
            }
        }

        [DllImport(Library)]
        private static extern NativeHandle MediaInfo_New();

        [DllImport(Library)]
        private static extern void MediaInfo_Delete(IntPtr handle);

        [DllImport(Library)]
        private static extern UIntPtr MediaInfo_Open(NativeHandle handle, byte[] fileName);

        [DllImport(Library)]
        private static extern void MediaInfo_Close(NativeHandle handle);

        [DllImport(Library)]
        private static extern IntPtr MediaInfo_Inform(NativeHandle handle, UIntPtr reserved);

        [DllImport(Library)]
        private static extern IntPtr MediaInfo_Get(NativeHandle handle, int streamKind, UIntPtr streamNumber, byte[] parameter, int kindOfInfo, int kindOfSearch);

        [DllImport(Library)]
        private static extern UIntPtr MediaInfo_Count_Get(NativeHandle handle, int streamKind, UIntPtr streamNumber);

        [DllImport(Library)]
        private static extern IntPtr MediaInfo_Option(NativeHandle handle, byte[] option, byte[] value);
    }
}
