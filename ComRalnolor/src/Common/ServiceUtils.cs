using System;

using Common.Logging;


namespace Com.Ralnolor.Common {
    /// <summary>
    /// Wrappers around the Windows Service Control Manager. They need rights to open the SCM with
    /// full access, which normally means running elevated.
    /// </summary>
    public abstract class ServiceUtils {
        private static readonly ILog LOG = LogManager.GetLogger<ServiceUtils>();
        private delegate int Callback(IntPtr service);

        /// <summary>
        /// Returns false whenever OpenService fails, including access denied, so false does not
        /// strictly mean the service is missing.
        /// </summary>
        public static bool ExistsService(String serviceName) {
            IntPtr sc_handle = IntPtr.Zero;
            IntPtr sv_handle = IntPtr.Zero;
            try {
                sc_handle = AdvAPI.OpenSCManager(null, null, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenSCManager: {0}", sc_handle.ToString()));
                sv_handle = AdvAPI.OpenService(sc_handle, serviceName, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenService: {0}", sv_handle.ToString()));

                if (sv_handle == IntPtr.Zero) {
                    // OpenService is declared with SetLastError, so this is its error.
                    Int32 code = AdvAPI.GetLastError();
                    LOG.Info(String.Format("error: {0}", code));
                    return false;
                } else {
                    LOG.Info(String.Format("exists service: {0}", serviceName));
                    return true;
                }
            } finally {
                if (sv_handle != IntPtr.Zero) {
                    AdvAPI.CloseServiceHandle(sv_handle);
                }
                if (sc_handle != IntPtr.Zero) {
                    AdvAPI.CloseSCManager(sc_handle);
                }
            }
        }

        /// <summary>
        /// Opens the named service and runs callback on it while its handles are still valid.
        /// Returns the callback's result, or 0 when the service cannot be opened.
        /// </summary>
        private static int FindService(String serviceName, Callback callback) {
            IntPtr sc_handle = IntPtr.Zero;
            IntPtr sv_handle = IntPtr.Zero;
            try {
                sc_handle = AdvAPI.OpenSCManager(null, null, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenSCManager: {0}", sc_handle.ToString()));
                sv_handle = AdvAPI.OpenService(sc_handle, serviceName, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenService: {0}", sv_handle.ToString()));
                if (sv_handle != IntPtr.Zero) {
                    return callback(sv_handle);
                } else {
                    return 0;
                }
            } finally {
                if (sv_handle != IntPtr.Zero) {
                    AdvAPI.CloseServiceHandle(sv_handle);
                }
                if (sc_handle != IntPtr.Zero) {
                    AdvAPI.CloseSCManager(sc_handle);
                }

            }
        }

        /// <summary>
        /// True only when the Win32 StartService returned non-zero. A service that does not exist
        /// and a failed start both give false.
        /// </summary>
        public static Boolean StartService(String serviceName) {
            return FindService(serviceName, (service) => {
                Int32 st = AdvAPI.StartService(service, 0, null);
                LOG.Info(String.Format("StartService: {0} {1}", serviceName, st));
                return st;
            }) > 0;
        }

        /// <summary>
        /// Sends a stop control without waiting for the service to reach the stopped state. The
        /// result is only logged.
        /// </summary>
        public static void StopService(String serviceName) {
            FindService(serviceName, (service) => {
                var st = AdvAPI.StopService(service);
                LOG.Info(String.Format("StopService: {0} {1} {2}", serviceName, service.ToString(), st));
                return st;
            });
        }

        /// <summary>
        /// Creates an auto-start own-process service under the given name, used for both the
        /// service name and the display name, then sets its description.
        /// </summary>
        public static Boolean InstallService(String servicePath, String serviceName, String desc) {
            IntPtr sc_handle = IntPtr.Zero;
            IntPtr sv_handle = IntPtr.Zero;
            try {
                sc_handle = AdvAPI.OpenSCManager(null, null, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenSCManager: {0}", sc_handle.ToString()));

                // On failure, for example when the name exists, CreateService returns zero and no
                // description is set.
                sv_handle = AdvAPI.CreateService(sc_handle, serviceName, serviceName, AdvAPI.SC_MANAGER_ALL_ACCESS, AdvAPI.SERVICE_WIN32_OWN_PROCESS,
                    AdvAPI.SERVICE_AUTO_START, AdvAPI.SERVICE_ERROR_NORMAL, servicePath);
                LOG.Info(String.Format("CreateService: {0} {1}", sv_handle.ToString(), serviceName));
                if (sv_handle == IntPtr.Zero) {
                    return false;
                }
                var code = AdvAPI.ChangeServiceConfig2Description(sv_handle, desc);
                LOG.Info(String.Format("ChangeServiceConfig2Description: {0} {1} {2} {3}", sv_handle.ToString(),serviceName,desc, code));

                return true;
            } finally {
                if (sv_handle != IntPtr.Zero) {
                    AdvAPI.CloseServiceHandle(sv_handle);
                }
                if (sc_handle != IntPtr.Zero) {
                    AdvAPI.CloseSCManager(sc_handle);
                }
            }
        }

        /// <summary>
        /// Marks the service for deletion. Windows removes it only after every open handle is
        /// closed and the service has stopped.
        /// </summary>
        public static Boolean UninstallService(String serviceName) {
            IntPtr sc_handle = IntPtr.Zero;
            IntPtr sv_handle = IntPtr.Zero;
            try {
                sc_handle = AdvAPI.OpenSCManager(null, null, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenSCManager: {0}", sc_handle.ToString()));
                sv_handle = AdvAPI.OpenService(sc_handle, serviceName, AdvAPI.SC_MANAGER_ALL_ACCESS);
                LOG.Info(String.Format("OpenService: {0}", sv_handle.ToString()));

                if (sv_handle == IntPtr.Zero) {
                    return false;
                }

                int st = AdvAPI.DeleteService(sv_handle);
                LOG.Info(String.Format("DeleteService: {0} {1}", serviceName, st));
                return st > 0;
            } finally {
                if (sv_handle != IntPtr.Zero) {
                    AdvAPI.CloseServiceHandle(sv_handle);
                }
                if (sc_handle != IntPtr.Zero) {
                    AdvAPI.CloseSCManager(sc_handle);
                }
            }
        }
    }
}
