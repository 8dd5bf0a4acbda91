using System;
using System.Runtime.InteropServices;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// The Win32 calls the program makes.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Posted when a hotkey registered with RegisterHotKey is pressed; wParam carries the id
        /// that was passed to RegisterHotKey.
        /// </summary>
        public const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// A low-level keyboard hook, whose callback receives a KeyboardHookStruct as lParam.
        /// </summary>
        public const int WH_KEYBOARD_LL = 13;

        /// <summary>
        /// The parent that makes a window message-only.
        /// </summary>
        public static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

        /// <summary>
        /// The caller must keep a reference to the delegate passed to SetWindowsHookEx for as long
        /// as the hook is installed. If the delegate is collected, the native side calls into freed
        /// memory.
        /// </summary>
        public delegate IntPtr WindowHookExCallbackFunction(int code, IntPtr wParam, ref KeyboardHookStruct lParam);

        /// <summary>
        /// Mirrors the native low-level keyboard structure and is passed by ref. Field order and
        /// sizes must match it exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetClipboardOwner();

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// SetLastError lets a caller read Marshal.GetLastWin32Error after the call.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, [MarshalAs(UnmanagedType.Bool)] bool fAttach);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool RegisterShellHookWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeregisterShellHookWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool RemoveClipboardFormatListener(IntPtr hwnd);

        /// <summary>
        /// The number changes whenever the clipboard contents change, so two readings that differ
        /// mean new content.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetClipboardSequenceNumber();

        /// <summary>
        /// For WH_KEYBOARD_LL, dwThreadId must be 0 because the hook is global.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, WindowHookExCallbackFunction lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// Passes the event on to the next hook; a hook that skips this call stops other hooks from
        /// seeing the key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, ref KeyboardHookStruct lParam);

        /// <summary>
        /// WinVerifyTrust's action that checks a file's Authenticode signature.
        /// </summary>
        public static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class WinTrustFileInfo
        {
            /// <summary>
            /// WinVerifyTrust checks cbStruct against the marshalled size, so the field must stay
            /// first.
            /// </summary>
            public int cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo));
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Checks the file that pFile points to, without UI and without revocation checks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class WinTrustData
        {
            public int cbStruct = Marshal.SizeOf(typeof(WinTrustData));
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            /// <summary>
            /// 2 is the no-UI choice the summary describes.
            /// </summary>
            public int dwUIChoice = 2;
            /// <summary>
            /// 0 asks for no revocation checks.
            /// </summary>
            public int fdwRevocationChecks;
            /// <summary>
            /// 1 selects the file union member, so pFile must point to a marshalled
            /// WinTrustFileInfo.
            /// </summary>
            public int dwUnionChoice = 1;
            public IntPtr pFile;
            /// <summary>
            /// State action 0 keeps no state handle, so no closing call is needed afterwards.
            /// </summary>
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// Answers 0 when the file's signature is valid and trusted.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        public static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, WinTrustData pWVTData);
    }

    /// <summary>
    /// Window messages the program listens for.
    /// </summary>
    public enum WM
    {
        /// <summary>
        /// Sent to windows registered through AddClipboardFormatListener.
        /// </summary>
        CLIPBOARDUPDATE = 0x031D
    }
}
