/*
 * Starts the application if no other process has the same product name. It loads plugins, creates
 * the main form, hooks the exception handlers and runs the message loop with the controller.
 * UI-thread exceptions are reported through DalvetoException; other unhandled ones send a
 * CLOSE_PROGRAM packet and show a generic error. An exception escaping Main sets isHandledEx, so
 * the handlers stay silent, and is reported once.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using MathLib;
using ToolkitLib;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

namespace TalsaRa
{
    /// <summary>
    /// Программа
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// isHandledEx
        /// </summary>
        private static bool isHandledEx;
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                if (!GetOneInstance())
                    return;
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Controller contr = Controller.GetController();
                contr.LoadPlugins();
                contr.MainForm = new VirtualBoard();
                // Creating the DalvetoException is the whole handling, since its constructor logs
                // and offers the report.
                Application.ThreadException += (sender, e) => {
                    if (!isHandledEx)
                        new DalvetoException(e.Exception);
                };
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => {
                    if (!isHandledEx)
                    {
                        // For exceptions off the UI thread no crash report is made: a
                        // CLOSE_PROGRAM packet goes out through the controller, then a localized
                        // generic error is shown.
                        contr.Send(new PacketItem[1] { new PacketItem(PipeCommand.CLOSE_PROGRAM, PacketCommand.PACKET_NONE, DateTime.Now, null) }, true);
                        MessageBox.Show(LocaleOptions.GetLocaleString("WORDS", "Unspecified error") + "!", LocaleOptions.GetLocaleString("WORDS", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                };
                Application.Run(contr);
            }
            catch (Exception ex)
            {
                // isHandledEx is set before reporting so the event handlers do not report the same
                // failure again.
                isHandledEx = true;
                new DalvetoException(ex);
            }
        }

        /// <summary>
        /// Get single instance
        /// </summary>
        /// <returns>Is instance</returns>
        private static bool GetOneInstance() {
            Process newProc = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcesses();
            // Processes whose main module cannot be read throw and are skipped, so the scan goes
            // on. The first other process with the same product name, ignoring case, gets its main
            // window brought forward, and this start is abandoned.
            foreach (Process proc in procs) {
                try {
                    if (proc.Id != newProc.Id && proc.MainModule.FileVersionInfo.ProductName.Equals(newProc.MainModule.FileVersionInfo.ProductName, 
                        StringComparison.InvariantCultureIgnoreCase)) {
                        WinAPI.SetForegroundWindow(proc.MainWindowHandle);
                        return false;
                    }
                } catch { }
            }
            return true;
        }

        /// <summary>
        /// Запущен ли процесс
        /// </summary>
        /// <param name="processName">Имя процесса</param>
        /// <returns>Запущен ли процесс</returns>
        private static bool IsProcessRun(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        /// <summary>
        /// var mutex
        /// </summary>
        private static Mutex mutex;
        /// <summary>
        /// Наличие копии запущеннного приложения
        /// </summary>
        /// <returns>Запущена ли копия приложения</returns>
        public static bool InstanceExists()
        {
            bool exists;
            // The out flag is false when a mutex of this name already exists, so the method then
            // returns true. The static field keeps the mutex referenced.
            mutex = new Mutex(false, "My Mutex Name", out exists);
            return !exists;
        }

        /// <summary>
        /// Копирует библиотеки в папку плагинов
        /// </summary>
        public static void CopyAssemblies()
        {
            string[] libNames = new string[] {
                "ArchiveLib",
                "DjvuDocConverterLib",
                "DjvuLib",
                "DocSaverLib",
                "ExcelDocConverterLib",
                "HtmlDocConverterLib",
                "HtmlLib",
                "ImageDocConverterLib",
                "ImageLib",
                "InfoPathDocConverterLib",
                "OfficeOrg",
                "OneNoteDocConverterLib",
                "PdfDocConverterLib",
                "PdfOrg",
                "PostscriptDocConverterLib",
                "PostscriptLib",
                "PowerPointDocConverterLib",
                "PublisherDocConverterLib",
                "TextDocConverterLib",
                "TextLib",
                "VisioDocConverterLib",
                "WebArchiveDocConverterLib",
                "WordDocConverterLib"
            };
            DirectoryInfo dirInfo = new DirectoryInfo(ProgramInfo.StartupPath);
            // The project root is three folders above the startup path: for X\TalsaRa\bin\Release
            // it is X. Each library is copied from X\ArchiveLib\bin\Release\ArchiveLib.dll and so
            // on into the plugin folder, overwriting, and a library that fails to copy is skipped.
            string projPath = dirInfo.Parent.Parent.Parent.FullName;
            foreach (string libName in libNames) {
                try {
                    File.Copy(Path.Combine(Path.Combine(Path.Combine(Path.Combine(projPath, libName), "bin"), "Release"), libName + ".dll"), Path.Combine(ProgramInfo.PluginPath, libName + ".dll"), true);
                } catch { }
            }
        }
    }
}
