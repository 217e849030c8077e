/*
 * Turns an exception into a crash report. Each constructor stores the exception and calls Init,
 * which counts it and formats it with ExceptionToString (DeleteFilePath strips folder prefixes
 * from stack-trace paths). Init then writes the text to a numbered temp file and adds it to the
 * application log. It then either mails the files at once or lets the user pick them in
 * DalvetoExceptionForm, and SendToMail sends them on a background worker. An out-of-memory
 * exception sets the static isExit flag, shows a message and exits, and every later Init returns
 * at once.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using MailOrg;
using ToolkitLib;
using System.Text.RegularExpressions;
using System.Text;
using System.ComponentModel;

namespace TalsaRa
{
    /// <summary>
    /// Исключения приложения
    /// </summary>
    internal sealed class DalvetoException
    {
        /// <summary>
        /// Происшедшее исключение
        /// </summary>
        private Exception Exception 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Объект блокировки
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Конструктор класса DalvetoException
        /// </summary>
        public DalvetoException()
        {
            // Exception stays null here, so ExceptionToString returns an empty string and the
            // report holds only the date line.
            Init();
        }

        /// <summary>
        /// Конструктор класса DalvetoException
        /// </summary>
        /// <param name="message">Сообщение об ошибке приложения</param>
        public DalvetoException(string message)
        {
            Exception = new Exception(message);
            Init();
        }

        /// <summary>
        /// Конструктор класса DalvetoException
        /// </summary>
        /// <param name="message">Сообщение об ошибке приложения</param>
        /// <param name="innerException">Вложенное исключение</param>
        public DalvetoException(string message, Exception innerException)
        {
            Exception = new Exception(message, innerException);
            Init();
        }

        /// <summary>
        /// Конструктор класса DalvetoException
        /// </summary>
        /// <param name="ex">Произошедшее исключение</param>
        public DalvetoException(Exception ex)
        {
            Exception = ex;
            Init();
        }

        /// <summary>
        /// Удаляет путь к папке
        /// </summary>
        /// <param name="str">Путь к файлам, включающий имена директорий и последнюю директорию содержащую файлы</param>
        /// <returns>Путь к папке, хранящей файлы</returns>
        private static string DeleteFilePath(string str)
        {
            if (string.IsNullOrEmpty(str)) { return str; }
            StringBuilder builder = new StringBuilder(str);
            foreach (string s in str.Split(' '))
            {
                MatchCollection matches = Regex.Matches(s, @"([A-Za-z]\:\\)([^/]+[\\])([^\.]+\.[^\.]+$)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                foreach (Match m in matches)
                {
                    // StringBuilder.Replace acts on the whole text, so every occurrence of the
                    // drive and folder parts is removed, not only the one in this word; group 2 is
                    // cut at its first colon first.
                    builder.Replace(m.Groups[1].Value, string.Empty);
                    builder.Replace(m.Groups[2].Value.Split(':')[0], string.Empty);
                }
            }
            return builder.ToString();
        }
    
        /// <summary>
        /// Преобразует информацию об исключении в строку
        /// </summary>
        /// <param name="ex">Произошедшее исключение</param>
        /// <returns>Строка с информацией об исключении</returns>
        private static string ExceptionToString(Exception ex)
        {
            if (ex == null) { return ""; }
            // The Type line is the part of ToString before its first colon. Inner exceptions are
            // appended recursively, so a chain of three exceptions prints three nested blocks, and
            // the null check above ends the recursion.
            string text = "Version: " + ProgramInfo.Version + Environment.NewLine +
                "String: " + ex.ToString() + Environment.NewLine +
                "Message: " + ex.Message + Environment.NewLine +
                "Type: " + ex.ToString().Split(':')[0] + Environment.NewLine +
                "Source: " + ex.Source + Environment.NewLine +
                "TargetSite: " + ex.TargetSite + Environment.NewLine +
                "StackTrace: " + Environment.NewLine + DeleteFilePath(ex.StackTrace) + Environment.NewLine +
                "Helplink: " + ex.HelpLink + Environment.NewLine +
                (ex.InnerException != null ? "InnerException:" + Environment.NewLine + ExceptionToString(ex.InnerException) : "");
            // A ReflectionTypeLoadException keeps its causes in LoaderExceptions rather than
            // InnerException, so they are listed here; a null entry in Types prints as an empty
            // line.
            if (ex is ReflectionTypeLoadException)
            {
                text += Environment.NewLine;
                ReflectionTypeLoadException reflEx = ex as ReflectionTypeLoadException;
                text += "Types:" + Environment.NewLine;
                if (reflEx.Types != null)
                {
                    foreach (Type t in reflEx.Types)
                    {
                        text += t + Environment.NewLine;
                    }
                }
                text += "Loader exceptions:" + Environment.NewLine;
                if (reflEx.LoaderExceptions != null)
                {
                    foreach (Exception loadEx in reflEx.LoaderExceptions)
                    {
                        text += ExceptionToString(loadEx) + Environment.NewLine;
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Количество необработанных исключений
        /// </summary>
        private static int count = 0;
        /// <summary>
        /// Инициализация
        /// </summary>
        public void Init()
        {
            // Once an out-of-memory exception has set isExit, later reports are ignored while the
            // application exits.
            if (isExit)
                return;

            lock (lockObject) {
                count++;
            }
            Controller contr = Controller.GetController();
            // Out of memory is handled before any report text is built: the application is shut
            // down instead of logged.
            if (Exception is OutOfMemoryException) {
                isExit = true;
                MessageBox.Show(LocaleOptions.GetLocaleString("WORDS", "Out of memory") + "!", LocaleOptions.GetLocaleString("WORDS", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }
            string text = "Date: " + DateTime.Now + Environment.NewLine + ExceptionToString(Exception);
            // Without a controller there is no log or options, so the text is built but neither
            // written nor shown.
            if (contr == null) return;
            contr.Log.AddApplicationRecord("Exception:\n" + text, true);
            // count is static, so numbering runs across all instances: the third reported
            // exception writes error3.log in the temp folder, replacing any older file of that
            // name.
            string file = Path.Combine(Path.GetTempPath(), "error" + count + ".log");
            StreamWriter sw = null;
            try {
                sw = new StreamWriter(file);
                sw.Write(text);
            } finally {
                if (sw != null)
                    sw.Close();
            }
            FileReport errorDoc = new FileReport();
            errorDoc.Description = "Crash log";
            errorDoc.Path = file;
            errorDoc.Type = "Text document";
            FileReport[] files = null;
            // The application log is attached only when reports are not sent automatically,
            // logging is on and the log file exists. It is stopped before being attached, and
            // SendToMail starts it again once sending ends.
            if (!contr.Options.GeneralOptions.AutoReportSend && contr.Options.GeneralOptions.MakeLog && File.Exists(contr.Log.LogPath))
            {
                contr.Log.StopApplicationLog();
                FileReport logDoc = new FileReport();
                logDoc.Description = "VirtualBoard log";
                logDoc.Path = contr.Log.LogPath;
                logDoc.Type = "Text document";
                files = new FileReport[2] { errorDoc, logDoc };
            }
            else
                files = new FileReport[1] { errorDoc };
            // Automatic sending only tells the user and mails every path. Otherwise the dialog
            // collects a text and a file choice, and nothing is sent unless it returns OK.
            if (contr.Options.GeneralOptions.AutoReportSend) {
                MessageBox.Show("An error occurred in the application", "Error", System.Windows.Forms.MessageBoxButtons.OK, 
                    System.Windows.Forms.MessageBoxIcon.Error);
                string[] newFiles = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                    newFiles[i] = files[i].Path;
                SendToMail("Error", newFiles);
            } else {
                DalvetoExceptionForm form = new DalvetoExceptionForm(files);
                try {
                    if (form.ShowDialog() == DialogResult.OK) {
                        SendToMail(form.ErrorText, form.SelectedFiles);
                    }
                } finally {
                    if (form != null) form.Dispose();
                }
            }
        }

        /// <summary>
        /// var isExit
        /// </summary>
        private static bool isExit;

        /// <summary>
        /// Отправка сообщения об ошибке на почту разработчиков
        /// </summary>
        /// <param name="text">Текст сообщения об ошибке</param>
        /// <param name="files">Список файлов</param>
        private static void SendToMail(string text, string[] files)
        {
            // Text and files travel to the worker as an object array given to RunWorkerAsync and
            // are unpacked in DoWork.
            ThreadWorker worker = new ThreadWorker("Mail");
            worker.DoWork += (sender, e) => {
                object[] args = e.Argument as object[];
                // Sending is skipped without an internet connection, and any failure is swallowed
                // so the report path raises nothing new.
                try {
                    if (WebToolkit.IsInternetConnected()) {
                        Mail.SendMail("crash-reports@mail.example", "YOUR_MAIL_PASSWORD", "crash-reports@mail.example",
                        new string[2] { "developer1@mail.example", "developer2@mail.example" }, 
                        "Error in DALVETO Application", (string)args[0], (string[])args[1]);
                    }
                } catch { }
                // Only the first path is deleted, whether or not the mail went out; on the
                // automatic path that is the crash log written by Init.
                File.Delete(((string[])args[1])[0]);
            };
            worker.RunWorkerCompleted += (sender, e) => {
                // When the worker finishes, the application log is started again at its old path
                // whenever logging is enabled.
                Controller contr = Controller.GetController();
                if (contr.Options.GeneralOptions.MakeLog)
                    contr.Log.StartApplicationLog(contr.Log.LogPath, true);
            };
            worker.RunWorkerAsync(new object[2] { text, files });
        }
    }
}
