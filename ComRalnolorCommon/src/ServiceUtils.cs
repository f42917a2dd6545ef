/************************************
* 基础共用服务封装类
*/
using System;
using System.Linq;
using System.ServiceProcess;
using Common.Logging;

namespace Com.Ralnolor.Common
{
    public abstract class ServiceUtils
    {
        private static readonly ILog LOG = LogManager.GetLogger<ServiceUtils>();

        /// <summary>
        /// Only exact, case-sensitive name matches count. Any failure while listing services is
        /// logged and reported as false, so false does not prove the service is absent.
        /// </summary>
        public static bool ExistsService(string serviceName)
        {
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                foreach (ServiceController service in services)
                {
                    if (serviceName.Equals(service.ServiceName))
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                LOG.Error(e.Message, e);
            }

            return false;
        }

        /// <summary>
        /// Returns null when no service has exactly this name. Unlike ExistsService, errors from
        /// listing services reach the caller.
        /// </summary>
        private static ServiceController FindService(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController service in services)
            {
                if (serviceName.Equals(service.ServiceName))
                    return service;
            }
            return null;

        }

        /// <summary>
        /// Only a Stopped service is started. Any other status is logged and left alone. Start is
        /// issued without waiting for the Running status, so "success" only means the request was
        /// sent.
        /// </summary>
        public static void StartService(string serviceName)
        {
            LOG.InfoFormat("start service: {0}", serviceName);

            ServiceController serviceController = FindService(serviceName);

            if (serviceController == null)
            {
                LOG.InfoFormat("service 不存在: {0}", serviceName);
                return;
            }

            if (serviceController.Status != ServiceControllerStatus.Stopped)
            {
                LOG.InfoFormat("{0} service status: {1} != Stopped", serviceName, serviceController.Status);
                return;
            }

            serviceController.Start();
            LOG.InfoFormat("start service success: {0}", serviceName);
        }

        /// <summary>
        /// Only a Running service is stopped. Paused or pending states are logged and skipped. Stop
        /// does not wait for the Stopped status.
        /// </summary>
        public static void StopService(string serviceName)
        {
            LOG.InfoFormat("stop service: {0}", serviceName);

            ServiceController serviceController = FindService(serviceName);
            if (serviceController == null)
            {
                LOG.InfoFormat("service 不存在: {0}", serviceName);
                return;
            }

            if (serviceController.Status != ServiceControllerStatus.Running)
            {
                LOG.InfoFormat("{0} service status: {1} != Running", serviceName, serviceController.Status);
                return;
            }

            serviceController.Stop();
            LOG.InfoFormat("stop service success: {0}", serviceName);
        }

        /// <summary>
        /// InstallUtil.exe is resolved from the working directory or PATH, because UseShellExecute
        /// is false. True only when it exits with code 0.
        /// </summary>
        public static bool InstallService(string servicePath)
        {
            LOG.InfoFormat("install service: {0}", servicePath);

            return ExecCommand("InstallUtil.exe", new string[] { "/LogFile=serviceInstall.log", "/LogToConsole=true", "/ShowCallStack", QuoteArgument(servicePath) });
        }

        public static bool UninstallService(string servicePath)
        {
            LOG.InfoFormat("uninstall service: {0}", servicePath);

            // "/u" must come before the assembly path so InstallUtil uninstalls it instead of
            // installing it.
            return ExecCommand("InstallUtil.exe", new string[] { "/LogFile=serviceInstall.log", "/LogToConsole=true", "/ShowCallStack", "/u", QuoteArgument(servicePath) });
        }

        /// <summary>
        /// Embedded double quotes are removed, not escaped, so the path stays one argument. A null
        /// path becomes an empty argument.
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            return null == arg ? "" : "\"" + arg.Replace("\"", "") + "\"";
        }

        private static void p_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            LOG.InfoFormat(e.Data);
        }

        private static void p_Exited(object sender, EventArgs e)
        {
            LOG.InfoFormat("finish");
        }

        /// <summary>
        /// Arguments are joined with single spaces, so any argument that may contain spaces must
        /// already be quoted. Returns false on any failure to start or wait.
        /// </summary>
        private static bool ExecCommand(string cmd, string[] args)
        {
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(cmd, string.Join(" ", args));

            info.Domain = "new_domain";
            info.ErrorDialog = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.WorkingDirectory = Util.getCurrentPath();


            try
            {
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(info))
                {
                    p.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(p_OutputDataReceived);
                    p.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(p_OutputDataReceived);
                    p.Exited += new EventHandler(p_Exited);
                    p.EnableRaisingEvents = true;
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    p.WaitForExit();
                    int exitCode = p.ExitCode;
                    p.Close();
                    LOG.InfoFormat("exitCode: {0} == 0", exitCode);
                    // Only exit code 0 counts as success.
                    return 0 == exitCode;
                }
            }
            catch (Exception e)
            {
                LOG.InfoFormat(e.Message);
                LOG.InfoFormat(e.StackTrace);
                return false;
            }
        }

    }
}
