/*
 * Unmanaged stdcall delegate types matching the Win32 CreateFile, CloseHandle, WriteFile and
 * DeviceIoControl signatures, plus sequential OVERLAPPED and SECURITY_ATTRIBUTES layouts. Together
 * they let these functions be called through pointers to open, write to or control a device
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.Ralnolor.PrintOrder
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate IntPtr _CreateFile(
        [MarshalAs(UnmanagedType.LPTStr)] String lpFileName, 
        uint dwDesiredAccess, 
        uint dwShareMode, 
        IntPtr lpSecurityAttributes, 
        uint dwCreationDisposition, 
        uint dwFlagsAndAttributes, 
        IntPtr hTemplateFile);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate Boolean _CloseHandle(IntPtr hObject);

    /// <summary>
    /// The buffer and the written-count out-parameter are raw pointers, so the caller supplies
    /// unmanaged memory for both.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate Boolean _WriteFile(IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToWrite, IntPtr lpNumberOfBytesWritten, IntPtr lpOverlapped);

    /// <summary>
    /// Input and output buffers are raw pointers with explicit sizes; lpBytesReturned points to a
    /// 4-byte count the call fills in.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate Boolean _DeviceIoControl(
       IntPtr hDevice, //Device Handle,设备句柄  
       uint dwIoControlCode,//Operation ID,操作标识  
       IntPtr lpInBuffer,//Input Buffer Pointer,输入数据缓冲区  
       uint nInBufferSize,//Size of Input Buffer,输入数据缓冲区大小  
       IntPtr lpOutBuffer,//Output Buffer Pointer,输出数据缓冲区  
       uint nOutBufferSize,//Size of Output Buffer,输出数据缓冲区大小  
       IntPtr lpBytesReturned,//Byte Count pointer,实际输出的字节数  
       IntPtr lpOverlapped//Overlapped Pointer  
    );

    [StructLayout(LayoutKind.Sequential)]
    public struct OVERLAPPED {
        Int32 Internal;
        Int32 InternalHigh;
        Int32 Offset;
        Int32 OffSetHigh;
        Int32 hEvent;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SECURITY_ATTRIBUTES {
        /// <summary>
        /// Windows expects this to hold the struct's byte size, e.g. Marshal.SizeOf of it.
        /// </summary>
        public uint nLength;
        public IntPtr lpSecurityDescriptor;
        /// <summary>
        /// Marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public int bInheritHandle;
    }
}
