/*
 * Keeps a named service updated and running from a thread-pool timer. On each tick, Upgrade
 * fetches a JSON manifest. When the installed file's version differs, it downloads and checksums
 * the listed files into _TEMP, stops the service, swaps the files with backups in _BAK, rolls back
 * if a move fails, and restarts the service. CheckRunStatus then requests a start. Start and Stop
 * share a lock so at most one timer exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Logging;
using Com.Ralnolor.Common;
using Com.Ralnolor.PrintOrder.zalvelin;

namespace Com.Ralnolor.TorlaRa
{
    public class UpgradeService
    {

        
        private static readonly ILog LOG = LogManager.GetLogger<UpgradeService>();


        private Timer timer;

        /// <summary>
        /// Settings are read by key on each run; a missing required key makes the indexer throw,
        /// and TimerCallback logs it.
        /// </summary>
        private readonly IDictionary<string, string> config;

        /// <summary>
        /// Empty array used only as the monitor for Start and Stop.
        /// </summary>
        private readonly byte[] lockObj = new byte[0];

        //更新检查间隔时间

        private readonly long delay = 60000;

        /// <summary>
        /// Times are in milliseconds: the first tick comes one minute after Start, then one every
        /// hour.
        /// </summary>
        private readonly long period = 3600000;

        public UpgradeService(IDictionary<string, string> config)
        {
            this.config = config;
        }

        /// <summary>
        /// The two steps have separate try blocks so a failed upgrade still leads to the run check,
        /// and no exception escapes onto the timer thread.
        /// </summary>
        public void TimerCallback(object state)
        {
            try
            {
                LOG.InfoFormat("检查更新");
                Upgrade();
            }
            catch (Exception e)
            {
                LOG.Error(e.Message, e);
            }

            try
            {
                LOG.InfoFormat("检查运行");
                CheckRunStatus();
            }
            catch (Exception e)
            {
                LOG.Error(e.Message, e);
            }
        }

        private void Upgrade()
        {
            //1.更新程序开始工作
            LOG.Info("1.更新程序开始工作");
            // Version string sent with every request; it defaults to "1.0.0" when the key is
            // absent.
            string assemblyVersion = config.ContainsKey(Constant.ASSEMBLY_VERSION) ?
                                   config[Constant.ASSEMBLY_VERSION] : "1.0.0";

            //2.获得文件信息，判断是否有新的文件需要下载
            LOG.InfoFormat("2.获取更新信息 {0}", assemblyVersion);
            string targetUpgradeUrl = config[Constant.TARGET_UPGRADE_URL_KEY];
            string targetFileName = string.Format("{0}/{1}", Util.getCurrentPath(), config[Constant.TARGET_FILE_NAME_KEY]);
            string targetServiceName = config[Constant.TARGET_SERVICE_NAME_KEY];

            string text = Util.httpGet(targetUpgradeUrl, assemblyVersion);
            LOG.InfoFormat("3.版本信息 {0} {1}", targetUpgradeUrl, text);
            // The response body is parsed as JSON into Version; an empty FileList ends the run
            // before anything is touched.
            Version version = Newtonsoft.Json.JsonConvert.DeserializeObject<Version>(text);

            LOG.InfoFormat("4.判断是否需要更新");

            if (Util.isEmpty(version.FileList))
            {
                LOG.Warn("FileList is null");
                return;
            }

            string currentAssemblyVersion = Util.GetAssemblyVersion(targetFileName);
            // Plain string equality, so any difference, higher or lower, triggers replacement:
            // installed "1.2.0" against manifest "1.1.9" still updates.
            if (currentAssemblyVersion.Equals(version.CurrentVersion))
            {
                LOG.InfoFormat("5.没有新的版本号 {0} = {1}", currentAssemblyVersion, version.CurrentVersion);
                return;
            }

            // BeforeScript runs once a change is confirmed, before any folder or file is touched.
            RunScript(version.BeforeScript);

            LOG.InfoFormat("5.准备环境");
            //3.准备临时目录环境
            string tempPath = string.Format("{0}/{1}", Util.getCurrentPath(), "_TEMP");
            string bakPath = string.Format("{0}/{1}", Util.getCurrentPath(), "_BAK");

            // A file or directory left under either name is removed and empty directories are
            // recreated, so backups from the previous run are discarded here.
            if (File.Exists(tempPath))
                File.Delete(tempPath);
            if (File.Exists(bakPath))
                File.Delete(bakPath);

            if (Directory.Exists(tempPath))
                Util.DeleteFileOrDirectory(tempPath, true);
            if (Directory.Exists(bakPath))
                Util.DeleteFileOrDirectory(bakPath, true);

            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            if (!Directory.Exists(bakPath))
                Directory.CreateDirectory(bakPath);

            //4.获得新的文件下载
            LOG.InfoFormat("6.下载文件");

            // Every file is downloaded and verified before the service is stopped, so a bad
            // download leaves the installed files and the running service alone.
            foreach (Item item in version.FileList) 
            {
                LOG.InfoFormat("开始下载文件 {0}", item.Name);
                //获得文件bytes
                byte[] bytes = Util.httpGetByteArray(item.Url, assemblyVersion);

                string realCheckcode = Util.md5(bytes);

                // The Util.md5 result is compared, ignoring case, with the manifest's Checkcode; a
                // mismatch deletes _TEMP and ends the run.
                if (!item.Checkcode.Equals(realCheckcode, StringComparison.OrdinalIgnoreCase))
                {
                    LOG.ErrorFormat("{2}校验和错误 {0} {1}", item.Checkcode, realCheckcode, item.Name);
                    Util.DeleteFileOrDirectory(tempPath, true);
                    return;
                }

                //保存文件
                string destFileName = string.Format("{0}/{1}", tempPath, item.Name);
                // Saved under item.Name even when DestFile differs; the copy step reads it back by
                // that name.
                File.WriteAllBytes(destFileName, bytes);
                LOG.InfoFormat("下载文件成功 {0}", destFileName);
            }

            //7.尝试停止服务，每次2秒，最少5次
            for (int i = 0; i < 5; i++)
            {
                // The loop has no break, so StopService is called five times even after success;
                // the two-second pause follows only a call that did not throw.
                try
                {
                    LOG.InfoFormat("7.停止服务 {0}", targetServiceName);
                    ServiceUtils.StopService(targetServiceName);
                    LOG.InfoFormat("7.停止服务成功 {0}", targetServiceName);
                    Thread.Sleep(2000);
                }
                catch (Exception e)
                {
                    LOG.Error(e.Message, e);
                }
            }

            //8.复制文件
            LOG.InfoFormat("8.复制文件");
            // Turns false on the first failed move; the loop then stops and later items stay
            // untouched.
            bool replaced = true;

            foreach (Item item in version.FileList)
            {
                string srcFileName = string.Format("{0}/{1}", tempPath, item.Name);
                string backFileName = string.Format("{0}/{1}", bakPath, item.Name);
                // The target is DestFile when set, else Name, under the current path; the temp and
                // backup copies always use Name.
                string destName = string.Format("{0}/{1}", Util.getCurrentPath(), string.IsNullOrEmpty (item.DestFile) ? item.Name : item.DestFile);
                try
                {
                    if (File.Exists(destName))
                    {
                        LOG.InfoFormat("备份文件 {0} --> {1}", destName, backFileName);
                        File.Move(destName, backFileName);
                    }
                }
                catch (Exception e)
                {
                    LOG.Error(e.Message, e);
                    replaced = false;
                    break;
                }

                try
                {
                    LOG.InfoFormat("复制文件 {0} --> {1}", srcFileName, destName);

                    if (File.Exists(destName))
                    {
                        File.Delete(destName);
                    }
                    File.Move(srcFileName, destName);
                }
                catch (Exception e)
                {
                    LOG.Error(e.Message, e);
                    replaced = false;
                    break;
                }
            }

            //8.复制失败, 从备份恢复: 删除已放入的新文件, 把备份移回原处
            if (!replaced)
            {
                LOG.Error("8.复制文件失败, 从备份恢复");
                foreach (Item item in version.FileList)
                {
                    string srcFileName = string.Format("{0}/{1}", tempPath, item.Name);
                    string backFileName = string.Format("{0}/{1}", bakPath, item.Name);
                    string destName = string.Format("{0}/{1}", Util.getCurrentPath(), string.IsNullOrEmpty (item.DestFile) ? item.Name : item.DestFile);
                    try
                    {
                        // A missing temp file means this item's new file was moved in, so it is
                        // deleted before the backup returns. With items A, B, C and B failing, A
                        // is restored from backup, B's backup goes back if it was moved, and C is
                        // left as is.
                        if (!File.Exists(srcFileName) && File.Exists(destName))
                            File.Delete(destName);
                        if (File.Exists(backFileName))
                            File.Move(backFileName, destName);
                    }
                    catch (Exception e)
                    {
                        LOG.Error(e.Message, e);
                    }
                }
            }

            //9.尝试重新启动服务，每次2秒，最少5次
            for (int i = 0; i < 5; i++)
            {
                // Restart runs whether or not the copy succeeded, so after a rollback the service
                // comes back on its old files; like the stop loop, it always makes five calls.
                try
                {
                    LOG.InfoFormat("9.启动服务 {0}", targetServiceName);
                    ServiceUtils.StartService(targetServiceName);
                    LOG.InfoFormat("9.启动服务成功 {0}", targetServiceName);
                    Thread.Sleep(2000);
                }
                catch (Exception e)
                {
                    LOG.Error(e.Message, e);
                }
            }

            //删除临时文件
            Util.DeleteFileOrDirectory(tempPath, true);

            // _BAK is kept until the next run's preparation step clears it; AfterScript runs only
            // after a full replacement.
            if (!replaced)
            {
                LOG.Error("10.更新失败, 已恢复原来的文件");
                return;
            }

            RunScript(version.AfterScript);

            LOG.Info("10.更新完成");
        }

        /// <summary>
        /// Skips null or empty script lists; failures from ZALVELIN.Exec are logged and never stop
        /// the upgrade.
        /// </summary>
        private static void RunScript(string[] batch) 
        {
            if (batch == null || batch.Length == 0)
                return;

            try
            {
                ZALVELIN zalvelin = new ZALVELIN();
                zalvelin.Exec(batch);
            }
            catch (Exception e) 
            {
                LOG.Error (e.Message, e);
            }
        }

        /// <summary>
        /// Requests a start on every tick, even when no upgrade happened; exceptions reach
        /// TimerCallback, which logs them.
        /// </summary>
        private void CheckRunStatus()
        {
            ServiceUtils.StartService(config[Constant.TARGET_SERVICE_NAME_KEY]);
        }

        public void Start()
        {
            // The lock keeps concurrent Start calls from creating two timers; while one exists,
            // Start does nothing.
            lock (lockObj)
            {
                //timer
                if (timer == null)
                {
                    timer = new Timer(TimerCallback, this, delay, period);
                    LOG.InfoFormat("Timer start success: delay = {0} period = {1}", delay, period);
                }
            }
        }

        public void Stop()
        {
            lock (lockObj)
            {
                if (timer != null)
                {
                    // Nulling after Dispose lets a later Start create a fresh timer.
                    timer.Dispose();
                    timer = null;
                }
            }
        }

    }
}
