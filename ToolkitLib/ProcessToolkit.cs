using System.Diagnostics;

namespace ToolkitLib
{
    /// <summary>
    /// Работа с процессами.
    /// </summary>
    public static class ProcessToolkit
    {
        /// <summary>
        /// Завершает процессы с указанным именем, заголовок главного окна которых содержит title.
        /// </summary>
        /// <param name="processName">Имя процесса без расширения (например, WINWORD).</param>
        /// <param name="title">Часть заголовка главного окна.</param>
        public static void CloseProcessByTitle(string processName, string title)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
                using (process)
                    if (process.MainWindowTitle.Contains(title)) process.Kill();
        }
    }
}
