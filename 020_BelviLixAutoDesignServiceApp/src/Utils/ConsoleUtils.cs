/*
 * Creates and frees a Windows console for the process through kernel32 calls, and records whether
 * one was created.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;

namespace BelviLix.AutoDesign.ServiceApp.Utils
{
    public static class ConsoleUtils
    {

        private const int STD_INPUT_HANDLE = -11;

        private const int STD_OUTPUT_HANDLE = -11;

        private const int STD_ERROR_HANDLE = -11;

        [DllImport("kernel32.dll", EntryPoint = "GetStdHandle", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll", EntryPoint = "AllocConsole", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        static extern int AllocConsole();

        [DllImport("kernel32.dll", EntryPoint = "FreeConsole", SetLastError = true)]
        static extern bool FreeConsole();

        delegate bool HandlerRoutine(uint dwControlType);

        [DllImport("kernel32")]
        static extern bool SetConsoleCtrlHandler(HandlerRoutine HandlerRoutine, bool Add);

        /// <summary>
        /// Read by DebugConsoleService.HasConsole, and by TryOpenConsole on repeat calls.
        /// </summary>
        public static bool HasConsole { get; private set; } = false;


        public static void CreateConsole()
        {

            AllocConsole();

            // The standard output handle is wrapped and made Console.Out with UTF-8 and AutoFlush,
            // so each write reaches the new console at once instead of waiting in the writer's
            // buffer.
            var handle = new SafeFileHandle(GetStdHandle(STD_OUTPUT_HANDLE), ownsHandle: true);
            var stream = new FileStream(handle, FileAccess.Write);

            Console.SetOut(new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true });
            // Set only after redirection succeeds; CloseConsole leaves it unchanged.
            HasConsole = true;
        }

        public static void CloseConsole()
        {
            FreeConsole();
        }
    }
}
