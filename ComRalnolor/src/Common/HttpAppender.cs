/*
 * Sends log4net events to a remote log endpoint over HTTP without blocking the logging thread.
 * Append stamps each event with a sequence number and the current client id, queues it and wakes a
 * background sender thread that the constructor starts. The sender takes events one at a time and
 * formats each with a pattern layout whose %clientid and %seq tokens are rendered by the two
 * converters here. It then POSTs the text as UTF-8. The queue and the lk monitor are the state
 * shared between the logging threads and the sender.
 */
using Com.Ralnolor.PrintOrder;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Layout.Pattern;
using log4net.Util;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Com.Ralnolor.Common {
    /// <summary>
    /// Prints the clientid property that Append stores on the event, or nothing when the event
    /// lacks it or holds null.
    /// </summary>
    public class ClientIdConvert : PatternLayoutConverter {
        public const String CLIENT_ID = "clientid";

        protected override void Convert(TextWriter writer, LoggingEvent log) {
            writer.Write(log.Properties.Contains(CLIENT_ID) ? log.Properties[CLIENT_ID] : "");
        }
    }

    public class SeqConvert : PatternLayoutConverter {
        public const String LOG_SEQ = "seq";

        protected override void Convert(TextWriter writer, LoggingEvent log) {
            writer.Write(log.Properties.Contains(LOG_SEQ) ? log.Properties[LOG_SEQ] : "");
        }

    }

    public class HttpAppender : AppenderSkeleton {
        /// <summary>
        /// %L prints the caller's line number, which relies on the location info that Append fixes
        /// on the event.
        /// </summary>
        private static readonly String DEFAULT_PATTERN_LAYOUT = "[%clientid] [%seq] [%date{MM-dd HH:mm:ss.fff}] [%thread] [%level] [%logger(%L)] %message";
        private readonly Encoding DEFAULT_ENCODING = Encoding.UTF8;
        private readonly String url = String.Format("{0}{1}", Constant.log_host, Constant.push_log);
        private Thread sendThread;
        private Func<DateTime> getServerDate;
        private volatile String client_id;
        private readonly ConcurrentQueue<LoggingEvent> queue = new ConcurrentQueue<LoggingEvent>();
        private Object lk = new Object();
        /// <summary>
        /// Starts at 1 and is incremented before use, so the first event gets seq 2. Interlocked
        /// keeps the numbers unique across logging threads.
        /// </summary>
        private long log_seq = 1;

        /// <summary>
        /// client_id is volatile, so events appended after this call on any thread carry the new
        /// id, while earlier events keep the id they were stamped with.
        /// </summary>
        public void SetClientId(String clientId) {
            client_id = clientId;
        }

        /// <summary>
        /// Lets configuration replace the pattern. Both custom converters are registered before
        /// ActivateOptions so that %clientid and %seq parse.
        /// </summary>
        public String StringPatternLayout {
            set {
                PatternLayout log_layout = new PatternLayout(value);
                log_layout.AddConverter(new ConverterInfo() { Name = ClientIdConvert.CLIENT_ID, Type = typeof(ClientIdConvert) });
                log_layout.AddConverter(new ConverterInfo() { Name = SeqConvert.LOG_SEQ, Type = typeof(SeqConvert) });
                log_layout.ActivateOptions();
                Layout = log_layout;
            }
        }

        /// <summary>
        /// Built lazily from the default pattern when no layout was set; the sender thread reads it
        /// for each event.
        /// </summary>
        public PatternLayout PatternLayout {
            get {
                if (Layout == null) {
                    PatternLayout log_layout = new PatternLayout(DEFAULT_PATTERN_LAYOUT);
                    log_layout.AddConverter(new ConverterInfo() { Name = ClientIdConvert.CLIENT_ID, Type = typeof(ClientIdConvert) });
                    log_layout.AddConverter(new ConverterInfo() { Name = SeqConvert.LOG_SEQ, Type = typeof(SeqConvert) });
                    log_layout.ActivateOptions();
                    Layout = log_layout;
                }
                return Layout as PatternLayout;
            }
        }

        public HttpAppender() {
            // The base class filters out events below Info before Append is called.
            Threshold = Level.Info;
            Name = "httpAppender";

            // Runs for the life of the process. It drains the queue one event per loop and, when
            // the queue is empty, waits on lk for a pulse from Append or for at most 2 seconds. An
            // exception from PutLog is written to the console, and that event is not queued again.
            sendThread = new Thread(() => {
                while (true) {
                    try {
                        LoggingEvent log = null;
                        if (queue.TryDequeue(out log)) {
                            PutLog(log);
                        } else {
                            lock (lk) {
                                Monitor.Wait(lk, 2000);
                            }
                        }
                    } catch (Exception e) {
                        Console.WriteLine(e.Message);
                    }
                }
            });
            sendThread.Name = "push log";
            // As a background thread it does not keep the process alive, so events still queued at
            // exit are not sent.
            sendThread.IsBackground = true;
            sendThread.Start();
        }

        protected override void Append(LoggingEvent log) {
            // The seq and client id are stamped here, on the caller's thread, so they reflect the
            // order and state at log time rather than at send time; so are the message, thread
            // name and caller location that the pattern prints.
            log.Properties[SeqConvert.LOG_SEQ] = Interlocked.Increment(ref log_seq);
            log.Properties[ClientIdConvert.CLIENT_ID] = client_id;
            log.Fix = FixFlags.Partial | FixFlags.LocationInfo;

            queue.Enqueue(log);
            // Pulse must be made while holding lk. A pulse that arrives with no waiter is lost,
            // but the 2-second wait bounds how long the event sits in the queue.
            lock (lk) {
                Monitor.Pulse(lk);
            }
        }


        private System.Net.HttpWebRequest CreateHttpRequest() {
            var request = Util.CreateHttpClient(url, null, "POST");
            request.Timeout = 5000;
            request.ReadWriteTimeout = 5000;
            request.ContentType = "text/plain";
            return request;
        }

        /// <summary>
        /// Sends one event per request: the formatted line, plus the exception's stack trace when
        /// there is one.
        /// </summary>
        private void PutLog(LoggingEvent log) {
            var request = CreateHttpRequest();

            byte[] bytes = null;
            using (var w = new StringWriter()) {
                PatternLayout.Format(w, log);
                if (log.ExceptionObject != null) {
                    w.WriteLine(log.ExceptionObject.StackTrace);
                }
                bytes = DEFAULT_ENCODING.GetBytes(w.ToString());
            }
            // ContentLength has to be set before GetRequestStream opens the body.
            request.ContentLength = bytes.Length;
            using (var st = request.GetRequestStream()) {
                st.Write(bytes, 0, bytes.Length);
                st.Flush();
            }
            // The response must be fetched and disposed to complete the request and release the
            // connection; its body is ignored. An error status throws with the response attached,
            // which is closed too.
            try {
                using (var resp = request.GetResponse()) {
                }
            } catch (System.Net.WebException e) {
                if (e.Response != null) {
                    e.Response.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// Stores the delegate in getServerDate, replacing any earlier one.
        /// </summary>
        public void SetGetNow(Func<DateTime> getServerDate) {
            this.getServerDate = getServerDate;
        }
    }
}
