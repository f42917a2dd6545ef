/*
 * Managed mirrors of the Win32 service structures for P/Invoke; sequential layout keeps field
 * order identical to the native structs.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.Ralnolor.TorlaRa
{

    [StructLayout(LayoutKind.Sequential)]
    public struct SERVICE_DESCRIPTIONA
    {
        /// <summary>
        /// Holds a pointer to unmanaged text, not a managed string.
        /// </summary>
        public IntPtr lpDescription;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SERVICE_STATUS
    {
        public UInt32 dwServiceType;
        public UInt32 dwCurrentState;
        public UInt32 dwControlsAccepted;
        public UInt32 dwWin32ExitCode;
        public UInt32 dwServiceSpecificExitCode;
        public UInt32 dwCheckPoint;
        public UInt32 dwWaitHint;
    }
}
