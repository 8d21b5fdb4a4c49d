/*
 * Queues log entries from calling threads and writes them to a dated log file on a background
 * task. Public methods such as Debug and LogException build a LogInfo through WriteEntry, which
 * drops entries above LogLevel and passes the rest to EnqueueEntry. EnqueueEntry starts the
 * consumer task when none is running and signals it. ConsumeQueue takes up to batchSize entries
 * per pass, formats them into buffer and calls FlushBuffer, which opens the file, moves to a
 * numbered file when the size limit would be reached, writes, and closes the file again. The
 * consumer ends after 20 seconds without a signal, and the next entry starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Concurrent;
using TORREBEX.Log;

namespace AsyncLogging
{
    public class FileLogger : IDisposable
    {
        /// <summary>
        /// 需要消费的日志队列
        /// </summary>
        private ConcurrentQueue<LogInfo> logQueue = null;

        /// <summary>
        /// 文件流
        /// </summary>
        private FileStream fileStream;

        /// <summary>
        /// 文件流写出
        /// </summary>
        private StreamWriter writer;

        /// <summary>
        /// 正在关闭日志文件
        /// </summary>
        private bool isClosing = false;

        /// <summary>
        /// 上次写日志的时间
        /// </summary>
        private DateTime lastWriteTime = DateTime.Now.AddDays(-1);

        /// <summary>
        /// 待写入的日志缓存
        /// </summary>
        private StringBuilder buffer;

        /// <summary>
        /// 一次性处理的日志数量
        /// </summary>
        private int batchSize = 100;

        /// <summary>
        /// Counts calls to FlushBuffer, including calls made with an empty buffer; it is raised
        /// with Interlocked.Increment at the end of each FlushBuffer call that does not throw.
        /// </summary>
        internal int FlushCount = 0;

        /// <summary>
        /// 缓冲日志数量，一旦超过该数量线程就会停顿一段时间
        /// </summary>
        private int maxQueueLength = 10000;

        /// <summary>
        /// 锁对象
        /// </summary>
        internal readonly object SyncRoot = new object();

        /// <summary>
        /// 写入的日志格式
        /// </summary>
        internal FormatContent Formatter = new FormatContent();

        /// <summary>
        /// 日志用户实体
        /// </summary>
        internal LogSettings.LogIdentity Context = new LogSettings.LogIdentity();

        /// <summary>
        /// 日志输出类型
        /// </summary>
        internal HSLogType LogType = HSLogType.Common;

        /// <summary>
        /// 日志目录
        /// </summary>
        private LogPaths.LogFilePath filePath = new LogPaths.LogFilePath();

        /// <summary>
        /// 日志文件大小
        /// </summary>
        private double maxFileSizeMb = 0;


        /// <summary>
        /// 线程同步
        /// </summary>
        private AutoResetEvent signal;

        /// <summary>
        /// 任务取消标记
        /// </summary>
        private CancellationTokenSource cancellation = null;

        /// <summary>
        /// Task running ConsumeQueue; EnqueueEntry replaces it when it is null, Canceled or
        /// RanToCompletion, and Dispose waits on it.
        /// </summary>
        private Task consumerTask = null;

        /// <summary>
        /// 当前存储目录
        /// </summary>
        internal string LogDirectory { get; private set; }

        /// <summary>
        /// 当前存储文件
        /// </summary>
        internal string CurrentFilePath { get; private set; }

        /// <summary>
        /// 上次写日志的时间
        /// </summary>
        internal DateTime LastWriteTime
        {
            get { return lastWriteTime; }
            set { lastWriteTime = value; }
        }

        internal int RetryCount { get; set; }

        /// <summary>
        /// 日志状态 （ TRACE < DEBUG < INFO < WARN < ERROR < FATAL  )
        /// </summary>
        internal HSLogLevel LogLevel { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FileLogger()
        {
            logQueue = null;

            isClosing = false;

            lastWriteTime = DateTime.Now.AddDays(-1);
            batchSize = 100;
            FlushCount = 0;
            maxQueueLength = 10000;
            SyncRoot = new Object();
            Context = new LogSettings.LogIdentity();
            LogType = HSLogType.Common;
            filePath = new LogPaths.LogFilePath();
            maxFileSizeMb = 0;
            // The event starts unsignaled, so the consumer's first idle WaitOne blocks until
            // EnqueueEntry or Dispose calls Set, or until 20 seconds pass.
            signal = new AutoResetEvent(false);
            cancellation = null;
            consumerTask = null;

            try
            {
                // Log.Size is the file size limit in megabytes, parsed as a double; a missing,
                // empty or unparsable value leaves 0, which turns off the move to numbered files
                // in FlushBuffer.
                string sizeSetting = System.Configuration.ConfigurationManager.AppSettings["Log.Size"];
                if (!string.IsNullOrEmpty(sizeSetting))
                {
                    maxFileSizeMb = double.Parse(sizeSetting);
                }
            }
            catch (Exception)
            {

            }

            // DEBUG is the default; Log.Level is parsed as the integer value of HSLogLevel, and a
            // non-integer value keeps DEBUG. WriteEntry keeps only entries whose level is not
            // greater than this one.
            LogLevel = HSLogLevel.DEBUG;
            string levelSetting = System.Configuration.ConfigurationManager.AppSettings["Log.Level"];
            if (!string.IsNullOrEmpty(levelSetting))
            {
                try
                {
                    LogLevel = (HSLogLevel)int.Parse(levelSetting);
                }
                catch (Exception)
                {

                }
            }

            // An empty name gives a file named only by the date, BasePath + yyyyMMdd.log, and sets
            // CurrentFilePath and LogDirectory before anything is written.
            SetLogName("");

            buffer = new StringBuilder();

            Formatter = new FormatContent();

            logQueue = new ConcurrentQueue<LogInfo>();

            isClosing = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FileLogger(HSLogType logType)
            : this()
        {
            // Within this class, LogType is put only on the entry that WriteExceptionLog builds;
            // queued entries keep whatever eLogType their LogInfo carries.
            LogType = logType;
        }

        

        /// <summary>
        /// 线程运行的方法
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConsumeQueue()
        {
            // Each pass dequeues up to batchSize (100) entries, stopping at the first empty
            // dequeue, then flushes once. With 250 entries queued, the passes take 100, 100 and 50
            // before the loop waits. The loop returns only when cancellation was requested and the
            // queue is empty, so entries already queued at Dispose are still written. While
            // isClosing is true, the body is skipped and the loop repeats without waiting.
            while (true)
            {
                if (!isClosing)
                {
                    LogInfo entry = null;
                    try
                    {
                        for (int i = 0; i < batchSize; i++)
                        {
                            // TryDequeue sets entry to null when the queue is empty, which ends
                            // the batch.
                            logQueue.TryDequeue(out entry);
                            if (entry != null)
                            {
                                AppendToBuffer(Formatter.BuildLogContent(entry.eLogFormat, entry));
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (buffer.Length > 0)
                        {
                            FlushBuffer();
                        }
                    }
                    catch (Exception ex)
                    {
                        // On a failure while formatting or writing, the file is closed so the next
                        // FlushBuffer reopens it. An ERROR entry carrying the failing entry's
                        // time, type, process, thread and user is appended to buffer for a later
                        // flush. buffer keeps its text because FlushBuffer replaces it only after
                        // a successful write. The failing entry is not queued again, and if the
                        // failure came after the batch's final empty dequeue, entry is null and no
                        // error entry is added.
                        CloseWriter();
                        if (entry != null)
                        {
                            LogInfo errorEntry = new LogInfo();
                            errorEntry.dtLogTime = entry.dtLogTime;
                            errorEntry.eLogFormat = HSLogFormat.Exception;
                            errorEntry.eLogLevel = HSLogLevel.ERROR;
                            errorEntry.eLogType = entry.eLogType;
                            errorEntry.ex = ex;
                            errorEntry.strLocation = "TORREBEX.Log.Common.LogUtil_WriteLog.jO1vV5n7F()";
                            errorEntry.strPID = entry.strPID;
                            errorEntry.strTID = entry.strTID;
                            errorEntry.strUserName = entry.strUserName;
                            AppendToBuffer(Formatter.BuildLogContent(errorEntry.eLogFormat, errorEntry));
                        }
                    }

                    // 没有数据了，等待20秒钟
                    if (logQueue.Count == 0)
                    {
                        // Waits up to 20000 ms; a Set from EnqueueEntry or Dispose wakes it early.
                        // A timeout cancels the token, and the check below then ends the task if
                        // the queue is still empty. A later EnqueueEntry sees RanToCompletion and
                        // starts a new task.
                        if (!signal.WaitOne(20000))
                        {
                            //取消任务
                            cancellation.Cancel();
                        }
                    }

                    if (cancellation.Token.IsCancellationRequested && logQueue.Count == 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartConsumer()
        {
            // Each task gets a new CancellationTokenSource because the previous one may already be
            // cancelled after an idle timeout. ConsumeQueue only polls the token, which is not
            // given to the Task, so the task finishes as RanToCompletion. This is called under
            // SyncRoot from EnqueueEntry.
            cancellation = new CancellationTokenSource();
            consumerTask = new Task(this.ConsumeQueue);
            consumerTask.Start();
        }

        /// <summary>
        /// 累加日志
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendToBuffer(string content)
        {
            try
            {
                // Adds buffer.Length, a count of characters, to the content's byte count in
                // Encoding.Default and flushes first when the sum reaches 10000000. For example,
                // 9999990 buffered characters plus a 20-byte entry give 10000010 and trigger a
                // flush before the append.
                if ((buffer.Length + Encoding.Default.GetBytes(content).Length) >= 10000000)
                {
                    FlushBuffer();
                }
                buffer.Append(content);
            }
            catch (Exception ex)
            {
                // When the flush fails, the buffered text and an error entry go to the day's
                // _Exception file. buffer is then reset to hold only the new content, and the
                // writer is closed so the next flush reopens the file.
                WriteExceptionLog(ex);
                buffer.Clear();
                buffer.Append(content);
                CloseWriter();
            }
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteExceptionLog(Exception ex)
        {
            // Writes the current buffer followed by one formatted ERROR entry for ex into the
            // day's _Exception file, opened for append with no sharing. Every failure here is
            // swallowed, so this call cannot throw back into AppendToBuffer.
            FileStream exceptionStream = null;
            try
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }
                // BuildFileNameWithSuffix gives a name such as name_yyyyMMdd_Exception.log, a file
                // that FlushBuffer's size handling never selects.
                string exceptionFile = filePath.BuildFileNameWithSuffix(Context.gHogbZXcL);

                exceptionStream = new FileStream(exceptionFile,
                                                   FileMode.Append,
                                                   FileAccess.Write,
                                                   FileShare.None);
                StreamWriter exceptionWriter = new StreamWriter(exceptionStream, HsLogger.EncodingCode);
                exceptionWriter.Write(buffer.ToString());

                LogInfo entry = new LogInfo();
                entry.dtLogTime = DateTime.Now;
                entry.eLogFormat = HSLogFormat.Exception;
                entry.eLogLevel = HSLogLevel.ERROR;
                entry.eLogType = LogType;
                entry.ex = ex;
                entry.strLocation = "TORREBEX.Log.Common.LogUtil_WriteLog.ecGKwn3Po()";
                entry.strPID = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
                entry.strTID = Thread.CurrentThread.ManagedThreadId.ToString();
                entry.strUserName = Context.gHogbZXcL;

                exceptionWriter.WriteLine(Formatter.BuildLogContent(entry.eLogFormat, entry));

                exceptionWriter.Flush();
                exceptionWriter.Close();
                exceptionWriter.Dispose();
                exceptionStream.Close();
                exceptionStream.Dispose();
            }
            catch
            {

            }
            finally
            {
                if (exceptionStream != null) exceptionStream.Dispose();
            }
        }


        /// <summary>
        /// Writes the whole buffer to CurrentFilePath, first choosing another file when a size
        /// limit is set and would be reached, then closes the writer. After a write, or when buffer
        /// is empty, buffer is replaced and FlushCount is raised. If the write throws, buffer keeps
        /// its text for the caller to handle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FlushBuffer()
        {
            //日志不为空记录写文档
            if (!String.IsNullOrEmpty(buffer.ToString()))
            {
                if (writer == null)
                {
                    OpenWriter();
                }
                // The limit is maxFileSizeMb converted to bytes. With Log.Size 5, a 5000000-byte
                // file plus 300000 bytes of buffer in the output encoding gives 5300000, which is
                // at least 5242880, so a new path is chosen.
                if (maxFileSizeMb > 0 && fileStream.Length + HsLogger.EncodingCode.GetByteCount(buffer.ToString()) >= maxFileSizeMb * 1024.0 * 1024.0)
                {
                    // fileName is CurrentFilePath without the directory and extension.
                    // LogDirectory has no trailing backslash, so a leading backslash remains on
                    // fileName, and that backslash is what makes LogDirectory + fileName a valid
                    // path below.
                    string fileName = CurrentFilePath.Replace(LogDirectory, "").Replace(filePath.Extension, "");
                    // If today's date, preceded by _ when a name is set, is missing from fileName,
                    // the file belongs to an earlier day and today's base file is used.
                    if (fileName.LastIndexOf((Context.gHogbZXcL == "" ? "" : @"_") + DateTime.Now.ToString("yyyyMMdd")) < 0)
                    {
                        CurrentFilePath = filePath.BuildFileName(Context.gHogbZXcL);
                    }
                    else if (fileName.LastIndexOf((Context.gHogbZXcL == "" ? "" : @"_") + DateTime.Now.ToString("yyyyMMdd") + @"_") > 0)
                    {
                        int i = fileName.LastIndexOf("_");
                        int suffix = int.Parse(fileName.Substring(i + 1, fileName.Length - i - 1));
                        CurrentFilePath = LogDirectory + fileName.Remove(i) + @"_" + (++suffix) + filePath.Extension;
                    }
                    else
                    {
                        // Otherwise the file is today's unnumbered one. The loop probes _2, _3 and
                        // so on until a path is missing, and leaves CurrentFilePath at that
                        // missing file. If _2 and _3 exist but _4 does not, the loop ends with i
                        // at 5 and lastFile is _3. _3 is reused instead of _4 when it still has
                        // room for the buffer.
                        int i = 2;
                        bool exists = true;
                        while (exists)
                        {
                            CurrentFilePath = LogDirectory + fileName + "_" + i + filePath.Extension;
                            exists = File.Exists(CurrentFilePath);
                            i++;
                        }
                        string lastFile = LogDirectory + fileName + "_" + (i - 2) + filePath.Extension;
                        if (File.Exists(lastFile))
                        {
                            FileInfo fi = new FileInfo(lastFile);
                            if ((fi.Length + HsLogger.EncodingCode.GetByteCount(buffer.ToString()))
                                    < maxFileSizeMb * 1024.0 * 1024.0)
                                CurrentFilePath = lastFile;
                        }
                    }
                    // Reopens on the chosen path; OpenWriter may still switch to today's base file
                    // if the date part of the name is not today.
                    CloseWriter();
                    OpenWriter();
                }

                // The file is closed after every flush, so each flush reopens it through
                // OpenWriter and picks up any change to CurrentFilePath.
                writer.Write(buffer.ToString());
                writer.Flush();
                lastWriteTime = DateTime.Now;
                CloseWriter();
            }

            buffer = new StringBuilder();

            //计数器加1
            Interlocked.Increment(ref FlushCount);
        }

        /// <summary>
        /// 开启文件流
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenWriter()
        {
            try
            {
                // Under SyncRoot, checks that CurrentFilePath still carries today's date and, if
                // not, switches to today's base file, so a logger running past midnight starts a
                // new file on its next flush.
                lock (SyncRoot)
                {
                    if (!Directory.Exists(LogDirectory))
                        Directory.CreateDirectory(LogDirectory);

                    // Removes the directory, its backslash and the extension, then below the name
                    // and its _ separator, and keeps the first eight characters. So
                    // name_yyyyMMdd_3.log becomes yyyyMMdd for the comparison.
                    string fileName = CurrentFilePath.Replace(LogDirectory + @"\", "")
                            .Replace(filePath.Extension, "");

                    if (!String.IsNullOrEmpty(Context.gHogbZXcL) && 
                        Context.gHogbZXcL != "")
                    {
                        fileName = fileName.Substring(Context.gHogbZXcL.Length + 1);
                    }

                    fileName = fileName.Substring(0, Math.Min(fileName.Length, DateTime.Now.ToString("yyyyMMdd").Length));
                    if (fileName != DateTime.Now.ToString("yyyyMMdd"))
                    {
                        CurrentFilePath = filePath.BuildFileName(Context.gHogbZXcL);
                    }

                    // FileShare.Read lets other readers open the file while this writer holds it.
                    fileStream = new FileStream(CurrentFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);

                    // The encoding is picked on the first open that finds none set: GB18030 when
                    // the current thread's culture is zh-CN, otherwise UTF-8. It is stored in
                    // HsLogger.EncodingCode and reused here and by FlushBuffer's size checks.
                    if (HsLogger.EncodingCode == null)
                    {
                        if (Thread.CurrentThread.CurrentCulture.Name == "zh-CN")
                        {
                            HsLogger.EncodingCode = Encoding.GetEncoding("GB18030");
                        }
                        else
                        {
                            HsLogger.EncodingCode = Encoding.UTF8;
                        }
                    }
                    writer = new StreamWriter(fileStream, HsLogger.EncodingCode);

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 关闭日志文件
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CloseWriter()
        {
            try
            {
                // isClosing is true only while the writer is flushed and closed. The finally block
                // resets it even if closing throws, and errors are ignored. writer is set to null
                // so FlushBuffer opens the file again on its next call.
                lock (SyncRoot)
                {
                    isClosing = true;
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                lock (SyncRoot)
                {
                    isClosing = false;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void EnqueueEntry(LogInfo entry)
        {
            
            // Process and thread ids are taken here, on the calling thread, because the entry is
            // formatted later on the consumer task.
            entry.strPID = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            entry.strTID = Thread.CurrentThread.ManagedThreadId.ToString();
            
            logQueue.Enqueue(entry);

            // When more than maxQueueLength (10000) entries are waiting, the caller pauses 50 ms
            // after enqueuing. The entry is still accepted, so the queue can grow past the limit.
            if (logQueue.Count > maxQueueLength)
            {
                //休息50毫秒
                Thread.CurrentThread.Join(50);
            }
            // Checking and starting the consumer under SyncRoot keeps two callers from starting
            // two tasks at once. Set wakes a waiting consumer, and if the consumer is busy the
            // event stays set so its next WaitOne returns at once.
            lock (SyncRoot)
            {
                if ((consumerTask == null ||
                        consumerTask.Status == TaskStatus.Canceled) ||
                        consumerTask.Status == TaskStatus.RanToCompletion)
                {
                    StartConsumer();
                }
                signal.Set();
            }
        }

        /// <summary>
        /// 写文件
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteEntry(HSLogLevel logLevel, 
            HSLogFormat logFormat, string logMessage, string logLocation = null, Exception ex = null)
        {
            // The entry is built before the level check, and entries with a level greater than
            // LogLevel are dropped without being queued. A non-empty ex.Message replaces
            // logMessage, so LogException's empty message becomes the exception's message.
            LogInfo entry = new LogInfo();
            entry.strMessage = logMessage;
            entry.eLogFormat = logFormat;
            entry.eLogLevel = logLevel;
            entry.dtLogTime = DateTime.Now;
            entry.strLocation = logLocation;
            entry.strUserName = Context.gHogbZXcL;
            entry.ex = ex;
            if (ex != null && !string.IsNullOrEmpty(ex.Message))
            {
                entry.strMessage = ex.Message;
            }
            if (logLevel > LogLevel) return;

            EnqueueEntry(entry);

        }

        /// <summary>
        /// 设置用户标示
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLogName(string name)
        {
            // Rebuilds CurrentFilePath from the new name and sets LogDirectory to the text before
            // the last backslash, which is the directory without its trailing backslash. Failures
            // are ignored and leave the previous paths in place.
            Context.gHogbZXcL =name;
            try
            {
                CurrentFilePath = filePath.BuildFileName(Context.gHogbZXcL);
                LogDirectory = CurrentFilePath
                    .Substring(0, CurrentFilePath.LastIndexOf(@"\"));
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 设置日志目录
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLogDirectory(string directory)
        {
            // Null or empty leaves the directory unchanged. The path is made absolute and given a
            // trailing backslash so BuildFileName can append the file name directly. The next
            // flush writes to the new directory because the writer is reopened from
            // CurrentFilePath on each flush.
            if (!string.IsNullOrEmpty(directory))
            {
                try
                {
                    if (directory.LastIndexOf(@"\") == directory.Length - 1)
                        filePath.BasePath = Path.GetFullPath(directory);
                    else
                        filePath.BasePath = Path.GetFullPath(directory) + @"\";
                    CurrentFilePath = filePath.BuildFileName(Context.gHogbZXcL);
                    LogDirectory = CurrentFilePath
                        .Substring(0, CurrentFilePath.LastIndexOf(@"\"));
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// 记录调试日志
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Debug(string message, string location = null)
        {
            WriteEntry(HSLogLevel.DEBUG, HSLogFormat.Common, message, location, null);
        }

        /// <summary>
        /// 记录一般运行日志
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Info(string message, string location = null)
        {
            WriteEntry(HSLogLevel.INFO, HSLogFormat.Common, message, location, null);
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Warn(string message, string location = null)
        {
            WriteEntry(HSLogLevel.WARN, HSLogFormat.Common, message, location, null);
        }

        /// <summary>
        /// 记录错误日志
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Error(string message, string location = null)
        {
            WriteEntry(HSLogLevel.ERROR, HSLogFormat.Common, message, location, null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LogException(Exception ex, string location = null, HSLogLevel level = HSLogLevel.ERROR)
        {
            // Passes an empty message, which WriteEntry replaces with ex.Message when that is
            // non-empty.
            WriteEntry(level, HSLogFormat.Exception, "", location, ex);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LogExceptionFormatted(Exception ex, string location = null, HSLogFormat format = HSLogFormat.Exception)
        {
            // Same as LogException, but the level is always ERROR and the caller chooses the
            // format.
            WriteEntry(HSLogLevel.ERROR, format, "", location, ex);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            // Dispose of pooled task used to write logs, if it hasn't already been disposed.
            if (disposed) return;
            // Cancels the token and sets the signal so a waiting consumer wakes, then blocks until
            // the consumer has written what is still queued and returned. If the task already
            // ended after an idle timeout, Wait returns at once.
            if (disposing && consumerTask != null)
            {
                cancellation.Cancel();
                signal.Set();
                consumerTask.Wait();
                consumerTask.Dispose();
            }

            disposed = true;
        }

    }
}
