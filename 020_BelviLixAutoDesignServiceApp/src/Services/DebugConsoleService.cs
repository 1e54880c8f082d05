/*
 * Writes and reads text on a debug console window for the running app, and opens that window once
 * on demand through ConsoleUtils. Every write and read is serialized on ioLock. Each written
 * message is first colored by the level letter found in its log prefix, and afterwards the color
 * goes back to dark gray. The Try methods wrap the plain ones, swallow any exception and report it
 * as false.
 */
using System;
using System.Text.RegularExpressions;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Utils;
namespace BelviLix.AutoDesign.ServiceApp.Services
{
    public class DebugConsoleService : IDebugConsoleService
    {
        /// <summary>
        /// Guards color changes, writes and reads. Monitor locks are reentrant, so WriteLine can
        /// hold it while the color helpers take it again on the same thread.
        /// </summary>
        private readonly object ioLock = new object ();
        private readonly object openConsoleLock = new object ();
        public bool HasConsole => ConsoleUtils.HasConsole;
        public const string TimePattern = @"[0-9]{4}-[0-9]{2}-[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}(\.[0-9]+)?";

        /// <summary>
        /// SetTextColorBasedOnMessage fills this with TimePattern and one level letter. The result
        /// matches a timestamp, a tab, the letter, a dash, one or more upper-case words joined by
        /// underscores or dashes, and then a tab.
        /// </summary>
        public const string PatternTemplate = "{0}\t{1}-([A-Z]+(_[A-Z]+)*-?)+\t";

        /// <summary>
        /// Set after the first TryOpenConsole whether it succeeded or not, so later calls only
        /// report HasConsole instead of allocating again.
        /// </summary>
        private bool openConsoleHasBeenAttempted = false;

        public static string TimeFormat { get { return "yyyy-MM-dd HH:mm:ss.fff"; } }

        public bool TryOpenConsole()
        {
            lock (openConsoleLock)
            {
                try
                {
                    if (openConsoleHasBeenAttempted)
                    {
                        return HasConsole;
                    }

                    ConsoleUtils.CreateConsole();
                    Console.Clear();
                    Console.Title = "Debug Console";
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    openConsoleHasBeenAttempted = true;
                }
            }
        }

        public bool TryCloseConsole()
        {

            try
            {
                ConsoleUtils.CloseConsole();
                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }


        private void SetTextColorBasedOnMessage(string msg)
        {
            lock (ioLock)
            {
                if (Regex.IsMatch(msg, string.Format(PatternTemplate, TimePattern, "F")))
                {
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                else if (Regex.IsMatch(msg, string.Format(PatternTemplate, TimePattern, "E")))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                }
                else if (Regex.IsMatch(msg, string.Format(PatternTemplate, TimePattern, "W")))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                }
                else if (Regex.IsMatch(msg, string.Format(PatternTemplate, TimePattern, "I")))
                {
                    Console.ForegroundColor = ConsoleColor.Gray;
                }
                else
                {
                    ResetTextColorToDefault();
                }
            }
        }

        private void ResetTextColorToDefault()
        {
            lock(ioLock) 
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
            }
        }

        public bool TryWriteLine(string str)
        {
            try
            {
                WriteLine(str);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }


        public void WriteLine(string str)
        {
            lock (ioLock)
            {
                SetTextColorBasedOnMessage(str);
                Console.WriteLine(str);
                // Dark gray is restored while the lock is still held, so text another thread
                // writes right after is not printed in this message's color.
                ResetTextColorToDefault();
            }
        }

        public bool TryWrite(string str)
        {
            try
            {
                Write(str);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }


        public void Write(string str)
        {
            lock (ioLock)
            {
                SetTextColorBasedOnMessage(str);
                Console.Write(str);
                ResetTextColorToDefault();
            }
        }

        public bool TryReadLine(out string str)
        {
            // An out value must be assigned before the try. It stays null when ReadLine throws,
            // and it can also be null with true when Console.ReadLine hits end of input.
            str = null;
            try
            {
                str = ReadLine();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public string ReadLine()
        {
            lock (ioLock)
            {
                // The lock is held while this blocks for input, so writes from other threads wait
                // until a line is entered.
                return Console.ReadLine();
            }
        }
    }
}
