using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using ToolkitLib;

namespace TalsaRa
{
    public sealed class ThreadWorker : BackgroundWorker
    {
        //Статичні 
        static Dictionary<string, ThreadWorkerPool> workers;
        static ThreadWorker() 
        {
            workers = new Dictionary<string, ThreadWorkerPool>();
            workers["Default"] = new ThreadWorkerPool("Default");
        }

        /// <summary>
        /// Конструктор воркера потоку.
        /// </summary>
        public ThreadWorker()
        {
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;
            workers["Default"].Add(this);
            PoolName = "Default";

            this.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e) 
            {
                if(!IsAborted && workers.ContainsKey(PoolName))
                    workers[PoolName].Remove(this);
            };
        }

        /// <summary>
        /// Конструктор воркера потоку для визначеного пулу.
        /// </summary>
        /// <param name="poolName">Ім'я группи.</param>
        public ThreadWorker(string poolName)
        {
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;
            if (!workers.ContainsKey(poolName))
                workers[poolName] = new ThreadWorkerPool(poolName);
            workers[poolName].Add(this);
            PoolName = poolName;

            this.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (!IsAborted && workers.ContainsKey(PoolName))
                    workers[PoolName].Remove(this);
            };
        }

        /// <summary>
        /// Конструктор воркера потоку.
        /// </summary>
        /// <param name="argument"></param>
        public ThreadWorker(object argument)
            : this()
        {
            Argument = argument;
        }

        /// <summary>
        /// Конструктор воркера потоку для визначеного пулу з встановленням параметрів.
        /// </summary>
        /// <param name="poolName">Ім'я группи.</param>
        /// <param name="argument">Параметри.</param>
        public ThreadWorker(string poolName, object argument )
            : this(poolName)
        {
            Argument = argument;
        }

        /// <summary>
        /// Получить параметры вызова потоку.
        /// </summary>
        public object Argument { get; set; }

        /// <summary>
        /// Получить объект потока.
        /// </summary>
        public Thread CurrentThread { get; private set; }

        /// <summary>
        /// Получить имя группы в котрой установлен текущий объект.
        /// </summary>
        public string PoolName { get; private set; }

        /// <summary>
        /// Признак того что поток объекта был прерван.
        /// </summary>
        public bool IsAborted { get; private set; }

        /// <summary>
        /// Обработка события ProgressChanged.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if(CancellationPending)
                return;
            base.OnProgressChanged(e);
        }

        /// <summary>
        /// Обработка события DoWork.
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            IsAborted = false;
            CurrentThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Остановить поток.
        /// </summary>
        public void StopImmediately()
        {
            try
            {
                CancelAsync();
                Thread.SpinWait(10);
                if (CurrentThread != null)
                    CurrentThread.Abort();
            }
            catch (ThreadAbortException) { }
            catch 
            {
                throw;
            }
            // Завершение (отменённое) поднимет базовый воркер, когда прерванный поток выйдет из OnDoWork.
            IsAborted = true;
        }

        //Статичні методи.
        /// <summary>
        /// Получить признак активности работы потоков.
        /// </summary>
        /// <returns>Активность работы потоков.</returns>
        public static bool IsRunning()
        {
            foreach (string key in workers.Keys)
            {
                foreach (ThreadWorker worker in workers[key])
                {
                    if (worker.IsBusy)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Получить признак активности работы потоков для определённого пула.
        /// </summary>
        /// <param name="poolName">Имя пула.</param>
        /// <returns>Признак активности работы потоков.</returns>
        public static bool IsRunning(string poolName)
        {
            if (!workers.ContainsKey(poolName))
                return false;
            foreach (ThreadWorker worker in workers[poolName])
            {
                if (worker.IsBusy)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Остановить работу всех потоков.
        /// </summary>
        public static void KillAll()
        {
            foreach (string key in workers.Keys)
            {
                workers[key].Stop();
            }

            foreach (string key in workers.Keys)
            {
                if (workers[key] != null)
                    workers[key].Clear();
            }
        }
        
        /// <summary>
        /// Добавить новый пул потоков
        /// </summary>
        /// <param name="poolName"></param>
        /// <returns></returns>
        public static ThreadWorkerPool AddPool(string poolName)
        {
            if (workers.ContainsKey(poolName))
                return workers[poolName];

            ThreadWorkerPool pool = new ThreadWorkerPool(poolName);
            workers[poolName] = pool;
            return pool;
        }
    }
}
