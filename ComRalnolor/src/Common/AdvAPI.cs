/*
 * Declares P/Invoke bindings to the Windows Service Control Manager in advapi32 and to
 * SetThreadExecutionState in kernel32, along with the access masks, service types, start and
 * error-control values and control codes those calls take. A caller opens the manager with
 * OpenSCManager, then creates or opens a service to get a service handle. It acts on that handle
 * with StartService, StopService, ControlServiceEx, DeleteService or
 * ChangeServiceConfig2Description, and closes each handle with CloseServiceHandle or
 * CloseSCManager. The Win32 calls signal failure with a zero handle or a zero result, and
 * GetLastError holds a code only after imports declared with SetLastError.
 */
using System;
using System.Runtime.InteropServices;
using Common.Logging;


namespace Com.Ralnolor.Common {
    public sealed class AdvAPI {
        private static readonly ILog LOG = LogManager.GetLogger<AdvAPI>();

        /// <summary>
        /// These are flags for SetThreadExecutionState. ES_CONTINUOUS keeps the state in force
        /// until the next call that carries ES_CONTINUOUS: ES_CONTINUOUS | ES_SYSTEM_REQUIRED =
        /// 0x80000001 holds off sleep, and ES_CONTINUOUS alone clears it. They are UInt32 because
        /// ES_CONTINUOUS sets the top bit, which a positive Int32 cannot hold.
        /// </summary>
        public const UInt32 ES_AWAYMODE_REQUIRED = 0x00000040;
        public const UInt32 ES_CONTINUOUS = 0x80000000;
        public const UInt32 ES_DISPLAY_REQUIRED = 0x00000002;
        public const UInt32 ES_SYSTEM_REQUIRED = 0x00000001;
        public const UInt32 ES_USER_PRESENT = 0x00000004;


        /// <summary>
        /// Info level for ControlServiceEx, telling it that pControlParams points to a reason-info
        /// structure.
        /// </summary>
        public static readonly UInt32 SERVICE_CONTROL_STATUS_REASON_INFO = 1;

        /// <summary>
        /// Static readonly fields are initialised in declaration order, so each combined mask below
        /// must stay after the fields it ORs; moved above them it would read zeros.
        /// </summary>
        public static readonly Int32 STANDARD_RIGHTS_REQUIRED = (0x000F0000);

        public static readonly Int32 SC_MANAGER_CONNECT = 0x00001;
        public static readonly Int32 SC_MANAGER_CREATE_SERVICE = 0x00002;
        public static readonly Int32 SC_MANAGER_ENUMERATE_SERVICE = 0x00004;
        public static readonly Int32 SC_MANAGER_LOCK = 0x00008;
        public static readonly Int32 SC_MANAGER_QUERY_LOCK_STATUS = 0x00010;
        public static readonly Int32 SC_MANAGER_MODIFY_BOOT_CONFIG = 0x00020;
        /// <summary>
        /// 0xF0000 | 0x3F = 0xF003F, full access to the manager.
        /// </summary>
        public static readonly Int32 SC_MANAGER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED |
                          SC_MANAGER_CONNECT |
                          SC_MANAGER_CREATE_SERVICE |
                          SC_MANAGER_ENUMERATE_SERVICE |
                          SC_MANAGER_LOCK |
                          SC_MANAGER_QUERY_LOCK_STATUS |
                          SC_MANAGER_MODIFY_BOOT_CONFIG);

        public static readonly Int32 SERVICE_QUERY_CONFIG = 0x0001;
        public static readonly Int32 SERVICE_CHANGE_CONFIG = 0x0002;
        public static readonly Int32 SERVICE_QUERY_STATUS = 0x0004;
        public static readonly Int32 SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
        public static readonly Int32 SERVICE_START = 0x0010;
        public static readonly Int32 SERVICE_STOP = 0x0020;
        public static readonly Int32 SERVICE_PAUSE_CONTINUE = 0x0040;
        public static readonly Int32 SERVICE_INTERROGATE = 0x0080;
        public static readonly Int32 SERVICE_USER_DEFINED_CONTROL = 0x0100;
        /// <summary>
        /// 0xF0000 | 0x1FF = 0xF01FF, full access to one service.
        /// </summary>
        public static readonly Int32 SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED |
                          SERVICE_QUERY_CONFIG |
                          SERVICE_CHANGE_CONFIG |
                          SERVICE_QUERY_STATUS |
                          SERVICE_ENUMERATE_DEPENDENTS |
                          SERVICE_START |
                          SERVICE_STOP |
                          SERVICE_PAUSE_CONTINUE |
                          SERVICE_INTERROGATE |
                          SERVICE_USER_DEFINED_CONTROL);

        public static readonly Int32 SERVICE_KERNEL_DRIVER = 0x00000001;
        public static readonly Int32 SERVICE_FILE_SYSTEM_DRIVER = 0x00000002;
        public static readonly Int32 SERVICE_ADAPTER = 0x00000004;
        public static readonly Int32 SERVICE_RECOGNIZER_DRIVER = 0x00000008;

        /// <summary>
        /// 0x1 | 0x2 | 0x8 = 0xB; the adapter bit is not part of it.
        /// </summary>
        public static readonly Int32 SERVICE_DRIVER = (SERVICE_KERNEL_DRIVER |
                                SERVICE_FILE_SYSTEM_DRIVER |
                                SERVICE_RECOGNIZER_DRIVER);

        public static readonly Int32 SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        public static readonly Int32 SERVICE_WIN32_SHARE_PROCESS = 0x00000020;
        /// <summary>
        /// 0x10 | 0x20 = 0x30.
        /// </summary>
        public static readonly Int32 SERVICE_WIN32 = (SERVICE_WIN32_OWN_PROCESS |
                                  SERVICE_WIN32_SHARE_PROCESS);

        public static readonly Int32 SERVICE_INTERACTIVE_PROCESS = 0x00000100;

        /// <summary>
        /// 0x30 | 0x4 | 0xB | 0x100 = 0x13F.
        /// </summary>
        public static readonly Int32 SERVICE_TYPE_ALL = (SERVICE_WIN32 |
                                  SERVICE_ADAPTER |
                                  SERVICE_DRIVER |
                                  SERVICE_INTERACTIVE_PROCESS);

        /// <summary>
        /// Values for dwStartType. Boot and system start apply to drivers, auto start runs the
        /// service at system startup, and demand start waits for StartService.
        /// </summary>
        public static readonly Int32 SERVICE_BOOT_START = 0x00000000;
        public static readonly Int32 SERVICE_SYSTEM_START = 0x00000001;
        public static readonly Int32 SERVICE_AUTO_START = 0x00000002;
        public static readonly Int32 SERVICE_DEMAND_START = 0x00000003;
        public static readonly Int32 SERVICE_DISABLED = 0x00000004;

        /// <summary>
        /// Values for dwErrorControl, which set how startup reacts when the service fails to start.
        /// </summary>
        public static readonly Int32 SERVICE_ERROR_IGNORE = 0x00000000;
        public static readonly Int32 SERVICE_ERROR_NORMAL = 0x00000001;
        public static readonly Int32 SERVICE_ERROR_SEVERE = 0x00000002;
        public static readonly Int32 SERVICE_ERROR_CRITICAL = 0x00000003;

        /// <summary>
        /// Database names for the lpDatabaseName argument of OpenSCManager; null also selects the
        /// active database.
        /// </summary>
        public static readonly String SERVICES_ACTIVE_DATABASEA = "ServicesActive";
        public static readonly String SERVICES_FAILED_DATABASEA = "ServicesFailed";

        /// <summary>
        /// Control codes for ControlService and ControlServiceEx; StopService sends
        /// SERVICE_CONTROL_STOP.
        /// </summary>
        public static readonly UInt32 SERVICE_CONTROL_CONTINUE = 0x00000003;
        public static readonly UInt32 SERVICE_CONTROL_INTERROGATE = 0x00000004;
        public static readonly UInt32 SERVICE_CONTROL_NETBINDADD = 0x00000007;
        public static readonly UInt32 SERVICE_CONTROL_NETBINDDISABLE = 0x0000000A;
        public static readonly UInt32 SERVICE_CONTROL_NETBINDENABLE = 0x00000009;
        public static readonly UInt32 SERVICE_CONTROL_NETBINDREMOVE = 0x00000008;
        public static readonly UInt32 SERVICE_CONTROL_PARAMCHANGE = 0x00000006;
        public static readonly UInt32 SERVICE_CONTROL_PAUSE = 0x00000002;
        public static readonly UInt32 SERVICE_CONTROL_STOP = 0x00000001;

        /// <summary>
        /// Info levels for ChangeServiceConfig2, each fixing what lpInfo points to;
        /// ChangeServiceConfig2Description uses SERVICE_CONFIG_DESCRIPTION.
        /// </summary>
        public static readonly UInt32 SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;
        public static readonly UInt32 SERVICE_CONFIG_DESCRIPTION = 1;
        public static readonly UInt32 SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        public static readonly UInt32 SERVICE_CONFIG_FAILURE_ACTIONS_FLAG = 4;
        public static readonly UInt32 SERVICE_CONFIG_PREFERRED_NODE = 9;
        public static readonly UInt32 SERVICE_CONFIG_PRESHUTDOWN_INFO = 7;
        public static readonly UInt32 SERVICE_CONFIG_REQUIRED_PRIVILEGES_INFO = 6;
        public static readonly UInt32 SERVICE_CONFIG_SERVICE_SID_INFO = 5;
        public static readonly UInt32 SERVICE_CONFIG_TRIGGER_INFO = 8;
        public static readonly UInt32 SERVICE_CONFIG_LAUNCH_PROTECTED = 12;

        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI and the runtime binds the A export of
        /// the function. The same holds for every string import here except ChangeServiceConfig2.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManager")]
        public static extern IntPtr OpenSCManager(String lpMachineName, String lpDatabaseName, Int32 dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "CreateService")]
        public static extern IntPtr CreateService(IntPtr hSCManager, String lpServiceName, String lpDisplayName, Int32 dwDesiredAccess, Int32 dwServiceType,
           Int32 dwStartType, Int32 dwErrorControl, String lpBinaryPathName, String lpLoadOrderGroup, IntPtr lpdwTagId, String lpDependencies,
                    String lpServiceStartName, String lpPassword);

        /// <summary>
        /// Passes null for load order group, tag, dependencies, account and password, so the
        /// service has no dependencies and runs under the LocalSystem account.
        /// </summary>
        public static IntPtr CreateService(IntPtr hSCManager, String lpServiceName, String lpDisplayName, Int32 dwDesiredAccess, Int32 dwServiceType,
            Int32 dwStartType, Int32 dwErrorControl, String lpBinaryPathName) {
            return AdvAPI.CreateService(hSCManager, lpServiceName, lpDisplayName, dwDesiredAccess, dwServiceType,
            dwStartType, dwErrorControl, lpBinaryPathName, null, IntPtr.Zero, null, null, null);
        }

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
        public static extern Int32 CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// Manager handles are closed by the same CloseServiceHandle as service handles; a nonzero
        /// result means success.
        /// </summary>
        public static Int32 CloseSCManager(IntPtr hSCManager) {
            return AdvAPI.CloseServiceHandle(hSCManager);
        }

        [DllImport("advapi32.dll", EntryPoint = "StartService")]
        public static extern Int32 StartService(IntPtr hService, Int32 dwNumServiceArgs, String lpServiceArgVectors);

        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "ControlServiceEx")]
        public static extern Int32 ControlServiceEx(IntPtr hService, UInt32 dwControl, UInt32 dwInfoLevel, IntPtr pControlParams);

        [DllImport("Advapi32.dll", EntryPoint = "ControlService")]
        public static extern Int32 ControlService(IntPtr hService, UInt32 dwControl, IntPtr lpServiceStatus);

        /// <summary>
        /// Sends the stop control and returns the ControlService result, which is nonzero on
        /// success. ControlService writes the latest service status into a SERVICE_STATUS-sized
        /// buffer allocated here, and the finally block frees that buffer even if the call throws.
        /// </summary>
        public static Int32 StopService(IntPtr hService) {
            IntPtr status = IntPtr.Zero;
            try {
                status = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SERVICE_STATUS)));
                Int32 st = AdvAPI.ControlService(hService, AdvAPI.SERVICE_CONTROL_STOP, status);
                LOG.Info(String.Format("StopService: {0}", st));
                return st;
            } finally {
                if (status != IntPtr.Zero) {
                    Marshal.FreeHGlobal(status);
                }
            }
        }

        /// <summary>
        /// Among these imports, only this one and ControlServiceEx keep their error for
        /// GetLastError; a failed call returns IntPtr.Zero.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "OpenService")]
        public static extern IntPtr OpenService(IntPtr hSCManager, String lpServiceName, Int32 dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "DeleteService")]
        public static extern Int32 DeleteService(IntPtr hService);

        /// <summary>
        /// The error of the last call declared with SetLastError, as the runtime kept it right
        /// after that call; a direct GetLastError call can see a value the runtime overwrote.
        /// </summary>
        public static Int32 GetLastError() {
            return Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// 让系统不休眠
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        public static extern int SetThreadExecutionState(UInt32 tag);

        /// <summary>
        /// CharSet.Unicode binds the W export, so any string that lpInfo points to must be UTF-16.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "ChangeServiceConfig2")]
        public static extern Int32 ChangeServiceConfig2(IntPtr hService, UInt32 dwInfoLevel, IntPtr lpInfo);

        /// <summary>
        /// Builds the description structure in unmanaged memory. The text is copied as UTF-16, its
        /// pointer is stored in the structure, and the structure is then marshalled into a buffer
        /// of its own. Both buffers are freed in finally once the call returns or throws.
        /// </summary>
        public static Int32 ChangeServiceConfig2Description(IntPtr hService, String description) {
            SERVICE_DESCRIPTIONA sa = new SERVICE_DESCRIPTIONA();


            IntPtr ptr = IntPtr.Zero;
            IntPtr psa = IntPtr.Zero;
            try {
                psa = Marshal.StringToHGlobalUni(description);
                sa.lpDescription = psa;
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SERVICE_DESCRIPTIONA)));
                // fDeleteOld is false because ptr is fresh memory with no earlier structure in it
                // to release.
                Marshal.StructureToPtr(sa, ptr, false);
                return ChangeServiceConfig2(hService, SERVICE_CONFIG_DESCRIPTION, ptr);
            } finally {
                if (psa != IntPtr.Zero) {
                    Marshal.FreeHGlobal(psa);
                }
                if (ptr != IntPtr.Zero) {
                    Marshal.FreeHGlobal(ptr);
                }
            }
        }
    }
}
