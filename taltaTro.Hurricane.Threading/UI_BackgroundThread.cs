/*
 * Starts STA threads that each run a WPF dispatcher loop, and runs delegates on them by id.
 * UiThread starts its worker thread and pumps Windows Forms messages until that thread has set its
 * Dispatcher, so a new instance is ready when its constructor returns. UiThreadManager keeps a
 * static list of these threads; the first entry is the default, used when an id is empty, and its
 * static constructor creates it. HurricaneSupportThreadManager registers one named thread and runs
 * actions on it synchronously through UiThreadManager.DoAction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;

namespace taltaTro.Hurricane.Threading
{
    public class UiThread
    {
        /// <summary>
        /// Runs on the worker thread before the dispatcher loop starts; may be null.
        /// </summary>
        private readonly Action _initializationAction;
        public string Id { get; internal set; }
        public Dispatcher Dispatcher { get; internal set; }
        public Thread BackgroundWorkerThread { get; internal set; }

        public UiThread(string id, Action initializationAction)
        {
            _initializationAction = initializationAction;
            Id = id;
            Initialize();
        }

        private void Initialize()
        {
            // A Dispatcher belongs to the thread that creates it, so CreateDispatcher builds it on
            // the worker thread, which must be STA to host UI objects.
            BackgroundWorkerThread = new Thread(CreateDispatcher);
            BackgroundWorkerThread.SetApartmentState(ApartmentState.STA);
            BackgroundWorkerThread.Name = string.Format("UiThreadManagerThread_{0}", Id);
            // A background thread does not keep the process alive after the foreground threads
            // end.
            BackgroundWorkerThread.IsBackground = true;
            BackgroundWorkerThread.Start();
            LockThreadForDispatcherInit();
        }

        private void LockThreadForDispatcherInit()
        {
            // Busy-waits while pumping the caller's message queue; the worker sets Dispatcher
            // before the initialization action runs, so the loop can end before that action
            // finishes.
            while (Dispatcher == null)
            {
                Application.DoEvents();
            }
        }

        private void CreateDispatcher()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            if (_initializationAction != null)
            {
                _initializationAction();
            }
            // Blocks and processes queued work until InvokeShutdown is called.
            Dispatcher.Run();
        }
    }

    public static class HurricaneSupportThreadManager
    {
        const string SupportThreadName = "HURRICANE_UIBackgroundSupportThread";

        /// <summary>
        /// Runs on first use of the class, so the support thread exists before the first action is
        /// sent.
        /// </summary>
        static HurricaneSupportThreadManager()
        {
            Initialize();
        }

        public static void Initialize()
        {
            UiThreadManager.RequestUiThread(SupportThreadName);
        }

        public static void DoUiSupportThreadAction(Action action)
        {
            // Dispatcher.Invoke is synchronous, so the caller waits until the action has finished
            // on the support thread; the returned true is discarded.
            UiThreadManager.DoAction(() =>
            {
                action();
                return true;
            }, SupportThreadName);
        }
    }

    public static class UiThreadManager
    {
        private static readonly List<UiThread> UiThreads;

        static UiThreadManager()
        {
            UiThreads = new List<UiThread>();
            ReInitialize();
        }

        private static UiThread CreateUiThread(string id, Action action)
        {
            // A null or empty id gets a new Guid, so the default thread has a generated id.
            var uiThread = new UiThread(string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id, action);
            return uiThread;
        }

        private static UiThread CreateAndRegisterUiThread(string id, Action action)
        {
            UiThread uiThread = CreateUiThread(id, action);
            UiThreads.Add(uiThread);
            return uiThread;
        }

        /// <summary>
        /// An unknown id, or a thread without a dispatcher or worker, falls back to GetThread(),
        /// which looks up the empty id and so returns UiThreads[0].
        /// </summary>
        public static UiThread GetThread(string id)
        {
            CreateStandardThread();
            UiThread thread = GetUiThread(id);
            if (thread == null || thread.Dispatcher == null || thread.BackgroundWorkerThread == null)
            {
                CreateStandardThread();
                return GetThread();
            }
            return thread;
        }

        public static UiThread GetThread()
        {
            return GetThread(string.Empty);
        }

        private static void CreateStandardThread()
        {
            if (UiThreads.Count == 0)
            {
                UiThreads.Add(CreateUiThread(string.Empty, null));
            }
        }

        /// <summary>
        /// Stops and removes every thread, then creates a fresh default thread.
        /// </summary>
        public static void ReInitialize()
        {
            Shutdown();
            GetThread();
        }

        public static void Shutdown()
        {
            for (int i = 0; i < UiThreads.Count; i++)
            {
                UiThread uiThread = UiThreads[i];
                ShutdownUiThread(uiThread);
            }
            UiThreads.Clear();
        }

        public static void Shutdown(UiThread uiThread)
        {
            ShutdownUiThread(uiThread);
            UiThreads.Remove(uiThread);
        }

        private static void ShutdownUiThread(UiThread uiThread)
        {
            if (uiThread.Dispatcher != null)
            {
                uiThread.Dispatcher.InvokeShutdown();
            }
            if (uiThread.BackgroundWorkerThread != null)
            {
                // Runs after InvokeShutdown has asked the dispatcher loop to stop.
                uiThread.BackgroundWorkerThread.Abort();
            }
        }

        public static object DoAction(Func<object> action, string id)
        {
            // An empty id selects the default thread; an unknown id makes Find return null, so the
            // next line throws NullReferenceException.
            UiThread thread = GetUiThread(id);
            return thread.Dispatcher.Invoke(DispatcherPriority.Normal, action);
        }

        public static object DoAction(Func<object> action)
        {
            return DoAction(action, string.Empty);
        }

        private static UiThread GetUiThread(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                return UiThreads.Find(u => u.Id == id);
            }
            // Throws ArgumentOutOfRangeException if Shutdown has emptied the list.
            return UiThreads[0];
        }

        public static UiThread RequestUiThread(string id)
        {
            return RequestUiThread(id, null);
        }

        public static UiThread RequestUiThread()
        {
            return RequestUiThread(string.Empty, null);
        }

        public static UiThread RequestUiThread(string id, Action initializationAction)
        {
            // Ids are never empty, so an empty id matches nothing and each call with it creates
            // and registers a new thread with a Guid id.
            UiThread uiThread = UiThreads.Find(u => u.Id == id);
            if (uiThread == null)
            {
                return CreateAndRegisterUiThread(id, initializationAction);
            }
            return uiThread;
        }
    }
}
