/*
 * These xUnit tests point a FileLogger at a fresh temp folder and poll its files until the
 * expected text appears, because writes land asynchronously. They cover line format, level
 * filtering, exception output, naming, size rollover, encoding, retry after a failed write and
 * fallback to the exception file. Tests that change the static HsLogger.EncodingCode restore it to
 * null in finally blocks.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using TORREBEX.Log;
using Xunit;

namespace AsyncLogging.Tests
{
    /// <summary>
    /// 同一个类里的测试依次运行：HsLogger.EncodingCode 是静态的，改它的测试不能与写文件的测试并行
    /// </summary>
    public class FileLoggerTests
    {
        /// <summary>
        /// Daily file names start with this eight-digit year-month-day stamp.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own unique folder and
        /// files never collide.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        private readonly FileLogger logger = new FileLogger();

        public FileLoggerTests()
        {
            // Every logger in these tests except the default-folder one writes under dir.
            logger.SetLogDirectory(dir);
        }

        /// <summary>
        /// 等待文件含有 text，返回文件内容
        /// </summary>
        private static string WaitFor(string path, string text, Encoding encoding = null)
        {
            string content = "";
            // Polls up to 100 times at 100 ms, about 10 seconds in all, and stops as soon as the
            // text is present.
            for (int i = 0; i < 100 && !content.Contains(text); i++)
            {
                Thread.Sleep(100);
                try
                {
                    // FileShare.ReadWrite lets the read succeed while the logger holds the file
                    // open; an IOException, such as a file not created yet, just means trying
                    // again.
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader reader = new StreamReader(stream, encoding ?? Encoding.UTF8))
                        content = reader.ReadToEnd();
                }
                catch (IOException)
                {
                }
            }
            // If the text never appeared, the test fails here with the last content read.
            Assert.Contains(text, content);
            return content;
        }

        private static Exception Thrown(Exception ex)
        {
            try
            {
                // Throwing and catching fills in the stack trace that the exception test matches
                // against Thrown.
                throw ex;
            }
            catch (Exception caught)
            {
                return caught;
            }
        }

        [Fact]
        public void InfoLinesAreWrittenFormattedToTheDailyFile()
        {
            logger.Info("first line");
            logger.Info("second line", "Caller.Method()");

            string[] lines = WaitFor(Path.Combine(dir, Today + ".log"), "second line")
                .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Exactly two non-empty lines shows that each entry ends in one newline and nothing
            // else was written.
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[INFO\] .* first line$", lines[0]);
            // The location comes before the message, separated by a space.
            Assert.Matches(@"\[INFO\] .* Caller\.Method\(\) second line$", lines[1]);
        }

        [Fact]
        public void DisposeWritesTheQueuedLineWithoutThrowing()
        {
            logger.Info("before dispose");
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            logger.Dispose();

            // Dispose must flush and return promptly rather than wait out an idle timeout.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "Dispose waited for the idle timeout");

            // The file is read without polling, so the line must already be on disk once Dispose
            // returns.
            Assert.Contains("before dispose", File.ReadAllText(Path.Combine(dir, Today + ".log")));
        }

        [Fact]
        public void LinesBelowTheConfiguredLevelAreDropped()
        {
            logger.Debug("debug line");
            logger.Warn("warn line");
            logger.Error("error line");

            string content = WaitFor(Path.Combine(dir, Today + ".log"), "error line");
            Assert.Matches(@"\[WARN\] .* warn line", content);
            // WARN and ERROR pass but DEBUG is dropped.
            Assert.DoesNotContain("debug line", content);
        }

        [Fact]
        public void ExceptionsAreWrittenWithTheirTypeAndStackTraceOrAsACommonLine()
        {
            // The explicit WARN level is used, and the line is followed by the type, message and
            // stack.
            logger.LogException(Thrown(new InvalidOperationException("broken state")), null, HSLogLevel.WARN);
            // The Common format writes only the message at the default ERROR level, so the type
            // name never appears.
            logger.LogExceptionFormatted(Thrown(new ArgumentException("bad argument")), null, HSLogFormat.Common);

            string content = WaitFor(Path.Combine(dir, Today + ".log"), "bad argument");
            Assert.Matches(@"\[WARN\] .* broken state\r?\nSystem\.InvalidOperationException: broken state\s+at AsyncLogging\.Tests\.FileLoggerTests\.Thrown", content);
            Assert.Matches(@"\[ERROR\] .* bad argument", content);
            Assert.DoesNotContain("ArgumentException", content);
        }

        [Fact]
        public void SetLogNameNamesTheFileAndTheEntries()
        {
            logger.SetLogName("x");
            logger.Info("named line");

            // The name prefixes the file as x_ plus the date and fills the bracketed user field.
            Assert.Contains("[x] named line", WaitFor(Path.Combine(dir, "x_" + Today + ".log"), "named line"));
        }

        [Fact]
        public void SetLogDirectoryKeepsTheFolderWhenGivenAnEmptyString()
        {
            logger.SetLogDirectory("");
            logger.Info("kept folder");

            // An empty string leaves the earlier folder dir in effect.
            WaitFor(Path.Combine(dir, Today + ".log"), "kept folder");
        }

        [Fact]
        public void FilesRollOverPastLogSize()
        {
            // Log.Size 为 0.01 MB：两批合计超过它，第二批起换到下一个文件
            string batch = new string('a', 6000);
            logger.Info("batch1" + batch);
            WaitFor(Path.Combine(dir, Today + ".log"), "batch1");
            logger.Info("batch2" + batch);
            // Numbering of further files for the day starts at _2.
            WaitFor(Path.Combine(dir, Today + "_2.log"), "batch2");
            // 换文件后，写满的文件不再被打开
            File.Open(Path.Combine(dir, Today + ".log"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            // The exclusive open succeeded, so the logger held no handle on the first file; batch3
            // must go to _3.
            logger.Info("batch3" + batch);
            WaitFor(Path.Combine(dir, Today + "_3.log"), "batch3");

            Assert.DoesNotContain("batch2", File.ReadAllText(Path.Combine(dir, Today + ".log")));
            // Each batch lands in exactly one file.
            Assert.DoesNotContain("batch3", File.ReadAllText(Path.Combine(dir, Today + "_2.log")));
        }

        [Fact]
        public void TheEncodingSetByTheCallerIsUsed()
        {
            // This is set before the first write opens the file.
            HsLogger.EncodingCode = Encoding.GetEncoding("GB18030");
            try
            {
                string path = Path.Combine(dir, Today + ".log");
                logger.Info("中文日志");

                WaitFor(path, "中文日志", Encoding.GetEncoding("GB18030"));
                // Reading the file as UTF-8 garbles the GB18030 bytes of these characters, showing
                // that UTF-8 was not used.
                Assert.DoesNotContain("中文日志", File.ReadAllText(path, Encoding.UTF8));
            }
            finally
            {
                // Restoring null gives the other tests the default again.
                HsLogger.EncodingCode = null;
            }
        }

        [Fact]
        public void AFailedWriteKeepsItsLineForTheNextWrite()
        {
            // 当天的日志文件路径被一个目录占着，写入失败
            string path = Path.Combine(dir, Today + ".log");
            // A directory at the file's path makes opening it fail until the directory is removed.
            Directory.CreateDirectory(path);
            logger.Info("while blocked");
            // Gives the logger time to try the write and fail before the block is lifted.
            Thread.Sleep(1000);
            Directory.Delete(path);
            logger.Info("after unblocked");

            // The line kept from the failed attempt comes out along with the next one.
            Assert.Contains("while blocked", WaitFor(path, "after unblocked"));
        }

        [Fact]
        public void AFullBufferThatFailsToWriteGoesToTheExceptionFile()
        {
            // 默认目录下当天的日志文件被一个目录占着；缓存到 10000000 字节时写入失败，缓存转写到异常日志，新的一条留到下次写入
            FileLogger defaultLogger = new FileLogger();
            string logs = AppDomain.CurrentDomain.BaseDirectory + "Logs";
            string path = Path.Combine(logs, Today + ".log");
            string exceptionPath = Path.Combine(logs, Today + "_Exception.log");
            // Starts from an empty default Logs folder, so old files cannot satisfy the waits.
            if (Directory.Exists(logs)) Directory.Delete(logs, true);
            Directory.CreateDirectory(path);
            // UTF-8 stores each 'a' as one byte, so the two lines together pass 10000000 bytes.
            HsLogger.EncodingCode = Encoding.UTF8;
            try
            {
                string half = new string('a', 5000000);
                defaultLogger.Info("big1" + half);
                defaultLogger.Info("big2" + half);

                // The failed full buffer, which holds big1, is written as an ERROR entry in the
                // _Exception file.
                Assert.Contains("big1", WaitFor(exceptionPath, "[ERROR]"));
                Directory.Delete(path);
                defaultLogger.Info("after unblocked");
                // 这一批超过 Log.Size，写到 _2
                Assert.Contains("big2", WaitFor(Path.Combine(logs, Today + "_2.log"), "after unblocked"));
            }
            finally
            {
                HsLogger.EncodingCode = null;
            }
        }
    }
}
