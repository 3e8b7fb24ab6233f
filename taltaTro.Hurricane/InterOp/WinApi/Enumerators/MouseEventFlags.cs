using System;

namespace taltaTro.Hurricane.InterOp.WinApi.Enumerators
{
    /// <summary>
    /// Mouse button events, with the values of the WinApi MOUSEEVENTF flags.
    /// </summary>
    [Flags]
    public enum MouseEventFlags
    {
        LeftDown = 0x0002,
        LeftUp = 0x0004
    }
}
