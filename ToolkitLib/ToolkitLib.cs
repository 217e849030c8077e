using Shell32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ToolkitLib
{
    public static class Toolkit
    {
        /// <summary>
        /// Выполняет регистрацию библиотеки как COM объект.
        /// </summary>
        [ComRegisterFunction]
        public static void ComRegister(Type t)
        {
            String keyName = @"CLSID\" + t.GUID.ToString("B");
            using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(keyName, true))
            {
                rk.CreateSubKey("Control").Close();
                using (RegistryKey rkMisc = rk.CreateSubKey("MiscStatus"))
                    rkMisc.SetValue("", "131457");
                using (RegistryKey rkType = rk.CreateSubKey("TypeLib"))
                {
                    Guid typeLibGuid = Marshal.GetTypeLibGuidForAssembly(t.Assembly);
                    rkType.SetValue("", typeLibGuid.ToString("B"));
                }
                using (RegistryKey rkVer = rk.CreateSubKey("Version"))
                {
                    Version version = t.Assembly.GetName().Version;
                    String versionStr = String.Format("{0}.{1}", version.Major, version.Minor);
                    if (versionStr == "0.0") versionStr = "1.0";
                    rkVer.SetValue("", versionStr);
                }
            }
        }

        /// <summary>
        /// Выполняет удаление этой библиотеки из COM объектов.
        /// </summary>
        [ComUnregisterFunction]
        public static void ComUnregister(Type t)
        {
            String keyName = @"CLSID\" + t.GUID.ToString("B");
            Registry.ClassesRoot.DeleteSubKeyTree(keyName);
        }

        #region Log
        /// <summary>
        /// Создает новый журнал событий для указанного файла журнала и источника событий,
        /// а так же добавляет обработчик события изменения файла журнала.
        /// </summary>
        /// <param name="programName">Основной источник события.</param>
        /// <param name="logName">Файл журнала.</param>
        /// <param name="writtenEventHandler">Обработчик события изменения файла журнала.</param>
        /// <returns>Созданный объект журнала.</returns>
        public static EventLog CreateEventLog(string programName, string logName, EntryWrittenEventHandler writtenEventHandler)
        {
            // Удаляем жорнал при совпадении имен.
            if (EventLog.SourceExists(programName)) EventLog.DeleteEventSource(programName);

            if (EventLog.Exists(logName)) EventLog.Delete(logName);

            // Продукт создает новый источник и журнал.
            if (!EventLog.SourceExists(programName)) EventLog.CreateEventSource(programName, logName);

            var eventLog = new EventLog();
            eventLog.Log = logName;
            eventLog.Source = programName;
            eventLog.EntryWritten += writtenEventHandler;
            eventLog.EnableRaisingEvents = true;
            return eventLog;
        }
        #endregion

        #region Configure
        /// <summary>
        /// Включает все сетевые подключения на компьютере
        /// </summary>
        public static void EnableNetwork()
        {
            var shell = new Shell();
            Folder folder = shell.NameSpace(ShellSpecialFolderConstants.ssfCONTROLS);
            foreach (FolderItem fItem in folder.Items())
            {
                var name = fItem.Name;
                if (name.Equals("Cетевые подключения", StringComparison.InvariantCultureIgnoreCase) ||
                    name.Equals("Network connections", StringComparison.InvariantCultureIgnoreCase))
                {
                    var fc = (Folder)fItem.GetFolder;
                    foreach (FolderItem2 f in fc.Items())
                    {
                        name = f.Name;
                        if (name.Equals("Подключение по локальной сети", StringComparison.InvariantCultureIgnoreCase) ||
                            name.Equals("Local Area Network", StringComparison.InvariantCultureIgnoreCase))
                        {
                            FolderItemVerb verb = f.Verbs().Item(0);
                            verb.DoIt();
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Возвращает строковое представление интервала времени.
        /// </summary>
        /// <param name="ms">Миллисекунды.</param>
        /// <returns>Строка ввиде списка времени.</returns>
        public static string TimeToString(long ms)
        {
            long ms2Sec = 1000, sec2Min = 60, min2Hour = 60;

            long hour = ms / (ms2Sec * sec2Min * min2Hour);
            long min = (ms % (ms2Sec * sec2Min * min2Hour)) / (ms2Sec * sec2Min);
            long sec = ((ms % (ms2Sec * sec2Min * min2Hour)) / ms2Sec) % sec2Min;
            long mSec = ((ms % (ms2Sec * sec2Min * min2Hour)) % ms2Sec);

            string str = "";
            if (hour > 0)
                str = str + hour + " h ";
            if (min > 0)
                str = str + min + " min ";
            if (sec > 0)
                str = str + sec + " sec ";
            if (mSec > 0)
                str = str + mSec + " ms";
            return str;
        }

        /// <summary>
        /// Возвращает форматированное представление размера памяти.
        /// </summary>
        /// <param name="memorySize">Размер памяти в байтах.</param>
        public static string MemorySizeToString(long memorySize)
        {
            var szFormat = "{0:f3}";
            string szAbrev =
                FileToolkit.ToGByte(memorySize) >= 1.0d ? (Math.Round(FileToolkit.ToGByte(memorySize), 3) + " GB (" + (double)memorySize + " bytes)") :
                FileToolkit.ToMByte(memorySize) >= 1.0d ? (Math.Round(FileToolkit.ToMByte(memorySize), 3) + " MB (" + (double)memorySize + " bytes)") :
                FileToolkit.ToKByte(memorySize) >= 1.0d ? (Math.Round(FileToolkit.ToKByte(memorySize), 3) + " KB (" + (double)memorySize + " bytes)") :
                Math.Round((double)memorySize, 3) + " bytes";
            return String.Format(szFormat, szAbrev);
        }

        /// <summary>
        /// Высвобождает неиспользованную память рабочего набора для текущего процесса.
        /// </summary>
        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                WinAPI.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }

        /// <summary>
        /// Высвобождает неиспользованную память рабочего набора для указанного процесса.
        /// </summary>
        /// <param name="process">Процесс.</param>
        public static void FlushMemory(Process process)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                WinAPI.SetProcessWorkingSetSize(process.Handle, -1, -1);
        }


        /// <summary>
        /// Возвращает размер dpi.
        /// </summary>
        public static SizeF GetDPI()
        {
            float dpiX = 0;
            float dpiY = 0;
            var hDc = WinAPI.GetDC(IntPtr.Zero);
            using (var gr = Graphics.FromHdc(hDc))
            {
                dpiX = gr.DpiX;
                dpiY = gr.DpiY;
            }
            WinAPI.ReleaseDC(IntPtr.Zero, hDc);
            return new SizeF(dpiX, dpiY);
        }

        /// <summary>
        /// Блокирует рабочую станцию.
        /// </summary>
        public static void LockWorkstation()
        {
             Process.Start(@"C:\WINDOWS\system32\rundll32.exe", "user32.dll,LockWorkStation");
        }

    }

    /// <summary>
    /// Предоставляет разработчикам все необходимое для работы с файлами.
    /// </summary>
    public sealed class FileToolkit
    {
        FileToolkit()
        {
        }

        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                var containers = Directory.GetFileSystemEntries(path);
                if ((containers != null) && (containers.Length > 0))
                {
                    foreach (var container in containers)
                    {
                        Delete(container);
                    }
                }
               
                Directory.Delete(path);
            }
        }

        /// <summary>
        /// Добавляет/Удаляет атрибут файла по указанному пути.
        /// </summary>
        /// <param name="path">Путь к файлу.</param>
        /// <param name="attr">Атрибут.</param>
        /// <param name="add">True если атрибут необходимо добавить. И False если его необходимо удалиьт.</param>
        /// <returns>True успешная операция. И False при наличии ошибки.</returns>
        public static bool SetAttributeFile(string path, FileAttributes attr, bool add)
        {
            try
            {
                if (File.Exists(path))
                {
                    var newAttr = add ? File.GetAttributes(path) | attr : File.GetAttributes(path) & ~attr;
                    File.SetAttributes(path, newAttr);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Задает значение атрибутов для указанного файла или каталога.
        /// </summary>
        /// <param name="path">Путь к файлу.</param>
        /// <param name="attr">Атрибут</param>
        /// <returns>True успешная операция. И False при наличии ошибки.</returns>
        public static bool SetAttributeFile(string path, FileAttributes attr)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, attr);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Получает значение, определяющее, установлены ли для заданного файла указанные атрибуты.
        /// </summary>
        /// <param name="path">Путь к файлу.</param>
        /// <param name="attr">Атрибут</param>
        /// <returns>True если установлен, в противном случае —false.</returns>
        public static bool IsAttribute(string path, FileAttributes attr)
        {
            if (!File.Exists(path) || ((File.GetAttributes(path) & attr) != attr)) return false;
            return true;
        }

        /// <summary>
        /// Возвращает размер файла в КБ.
        /// </summary>
        /// <param name="length">Размер файла.</param>
        /// <returns>Размер файла в КБ.</returns>
        public static double ToKByte(double length)
        {
            return Math.Round((length / 1024.0f), 2);
        }

        /// <summary>
        /// Возвращает размер файла в МБ.
        /// </summary>
        /// <param name="length">Размер файла.</param>
        /// <returns>Размер файла в МБ.</returns>
        public static double ToMByte(double length)
        {
            return Math.Round(ToKByte(length) / 1024.0f, 2);
        }

        /// <summary>
        /// Возвращает размер файла в ГБ.
        /// </summary>
        /// <param name="length">Размер файла.</param>
        /// <returns>Размер файла в ГБ.</returns>
        public static double ToGByte(double length)
        {
            return Math.Round(ToMByte(length) / 1024.0f, 2);
        }

        /// <summary>
        /// Find all files in a directory.
        /// </summary>
        /// <param name="path">Если пути нет, будет использоваться текущая рабочая папка.</param>
        /// <param name="pattern">образец имени является строка с дсимволами подстановок;<BR>
        /// Символ Соответствует<BR>
        /// * (Звездочка)    ноль или больше символов в этом положении<BR>
        /// ? (Знак вопроса)    ноль или один символ в этом положении</param>
        public static string[] GetFiles(string path, string pattern)
        {
            var files = new List<FileInfo>();
            GetFiles(path, pattern, files);

            string[] results = new string[files.Count];
            for (int i = 0; i < files.Count; i++)
                results[i] = files[i].FullName;

            return results;
        }

        static void GetFiles(string path, string patterns, List<FileInfo> files)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            try
            {
                DirectoryInfo[] sDirs = dir.GetDirectories();
                try
                {
                    foreach (string pattern in patterns.Split(';'))
                    {
                        foreach (FileInfo f in dir.GetFiles(pattern, SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                files.Add(f);
                            }
                            catch
                            {
                                // ignoring the protected folders and continuing
                            }
                        }
                    }
                }
                finally
                {
                    foreach (DirectoryInfo d in sDirs)
                    {
                        GetFiles(d.FullName, patterns, files);
                    }
                }
            }
            catch
            {
                // ignoring the protected and hidden folders
            }
        }

        public static void RecoverRecyclerBinEntry(string path, int size)
        {
            //Create the Shell dynamically
            Shell32.Shell shell = new Shell32.ShellClass();
            Shell32.Folder folder = shell.NameSpace(0xa); // 0xA Corresponds to the Recycler's CSIDL
            FolderItem item;
            for (int i = 0; i < folder.Items().Count; i++)
            {
                item = folder.Items().Item(i);
                string fileName = folder.GetDetailsOf(item, 0);
                if (Path.GetExtension(fileName) == "")
                {
                    fileName += Path.GetExtension(item.Path);
                }
                string folderPath = folder.GetDetailsOf(item, 1);
                string completePath = Path.Combine(folderPath, fileName);
                if ((size == item.Size) && path.Equals(completePath, StringComparison.InvariantCultureIgnoreCase) )
                {
                    Undelete(item);
                }
            }
        }

        public static bool Undelete(FolderItem Item)
        {
            try
            {
                //Loop through all the verbs on the selected item.
                foreach (FolderItemVerb itemVerb in Item.Verbs())
                {
                    if (itemVerb.Name.ToUpper().Contains("WIEDERHERSTELLEN") ||
                        itemVerb.Name.ToUpper().Contains("ESTORE") ||
                        itemVerb.Name.ToUpper().Contains("NDELETE"))
                    {
                        itemVerb.DoIt();
                        return true;
                    }
                }
                Item.Verbs().Item(0).DoIt();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// This struct holds PerformanceCounter methods.
    /// </summary>
    public struct PerformanceCounter
    {
        private long start;

        public void Start()
        {
            start = 0;
            WinAPI.QueryPerformanceCounter(ref start);
        }

        public float Stop()
        {
            long stop = 0;
            WinAPI.QueryPerformanceCounter(ref stop);
            long freq = 0;
            WinAPI.QueryPerformanceFrequency(ref freq);
            return (float)(stop - start) / (float)freq;
        }
    }

}
