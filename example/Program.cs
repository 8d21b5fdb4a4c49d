/*
 * Demonstrates FileLogger by naming the log, writing one line at each of four levels and logging a
 * caught parse exception with its location. It then prints the log folder and disposes the logger
 * last, so queued lines are written before the program ends.
 */
using System;
using AsyncLogging;

namespace Example
{
    class Program
    {
        /// <summary>
        /// 写各级日志和一个捕获的异常，释放日志对象时等全部写完
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void Main()
        {
            FileLogger logger = new FileLogger();
            logger.SetLogName("example");
            logger.Debug("debug line");
            logger.Info("info line");
            logger.Warn("warn line");
            logger.Error("error line");
            try
            {
                // This always throws FormatException, which gives a real exception with a stack
                // trace to log.
                int.Parse("not a number");
            }
            catch (FormatException ex)
            {
                logger.LogException(ex, "Example.Program.Main()");
            }
            Console.WriteLine("Writing to " + AppDomain.CurrentDomain.BaseDirectory + "Logs");
            // Dispose comes after every write so that no queued line is lost.
            logger.Dispose();
        }
    }
}
