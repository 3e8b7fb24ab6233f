/*
 * Declares the Win32 calls and struct layouts used to find a window by its title and to send it
 * messages carrying either an ANSI string or a raw pointer. The two SendMessage entries bind the
 * same SendMessageA export and differ only in which struct is passed by reference as lParam.
 */
namespace taltaTro.Hurricane.Games.Neocron.NCON
{
    using System;
    using System.Runtime.InteropServices;

    public static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct AnswerInfoStringType
        {
            [MarshalAs(UnmanagedType.I2)]
            public Int16 Type;
            /// <summary>
            /// ByValTStr stores the string inline, in a fixed 64-character buffer inside the
            /// struct, instead of as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String Str;
        }

        [DllImport("user32", SetLastError = true, CallingConvention = CallingConvention.Winapi, EntryPoint = "FindWindowA", PreserveSig = true, ExactSpelling = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int FindWindow([MarshalAs(UnmanagedType.LPStr)] string lpClassName, [MarshalAs(UnmanagedType.LPStr)] string lpWindowName);

        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true, EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int SendMessage(int hwnd, int wMsg, int wParam, ref TEXTDATASTRUCT lParam);

        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true, EntryPoint = "SendMessageA", ExactSpelling = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int SendMessageForRequest(int hwnd, int wMsg, int wParam, ref REQUESTINFORMATIONDATASTRUCT lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct TEXTDATASTRUCT
        {
            public Int32 dwData;
            public Int32 cbData;
            /// <summary>
            /// The marshaler passes a pointer to an unmanaged ANSI copy of the string here; cbData
            /// is not derived from it and holds whatever the caller sets.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public String lpData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct REQUESTINFORMATIONDATASTRUCT
        {
            [MarshalAs(UnmanagedType.I4)]
            public Int32 dwData;
            [MarshalAs(UnmanagedType.I4)]
            public Int32 cbData;
            [MarshalAs(UnmanagedType.SysInt)]
            public IntPtr lpData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RequestInfoStringType
        {
            public IntPtr HWND;
            public Int32 WORD;
        }

        /// <summary>
        /// Pins the object, reads its address, releases the handle and returns that address; if
        /// pinning throws, for example for an object whose layout cannot be pinned, it returns
        /// IntPtr.Zero instead.
        /// </summary>
        public static IntPtr GetPointer(Object @object)
        {
            try
            {
                GCHandle handle = GCHandle.Alloc(@object, GCHandleType.Pinned);
                IntPtr ptr = handle.AddrOfPinnedObject();
                handle.Free();
                return ptr;
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

    }
}
