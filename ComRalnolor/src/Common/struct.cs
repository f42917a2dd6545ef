/*
 * Sequential-layout structs mirroring native Windows service records, so their fields marshal in
 * declared order.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.Ralnolor.Common {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SERVICE_DESCRIPTIONA {
        /// <summary>
        /// Held as a raw pointer rather than a string, so the text is read or written by explicit
        /// marshalling.
        /// </summary>
        public IntPtr lpDescription;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SERVICE_STATUS {
        public UInt32 dwServiceType;
        public UInt32 dwCurrentState;
        public UInt32 dwControlsAccepted;
        public UInt32 dwWin32ExitCode;
        public UInt32 dwServiceSpecificExitCode;
        public UInt32 dwCheckPoint;
        public UInt32 dwWaitHint;
    }
}
