/*
 * Routes string-keyed notifications to registered delegates and delivers them on the Unity main
 * thread. NotificationCenter keeps one NotificationData per key. Listeners taking up to three
 * parameters are added to that entry. Notify looks the key up and either dispatches at once, when
 * called on the thread recorded by NotificationCenterProcessor, or queues a closure that the
 * processor runs in its next Update. NotificationData copies its listener set before each
 * dispatch, calls those whose delegate type matches the call's type arguments, and drops
 * single-use listeners after their one call. One static lock object, NotificationCenter.LockObj,
 * guards the table, the listener sets and the processor's queue.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;

namespace JALVEDOR.NC {

    public class NotificationCenter {

        /// <summary>
        /// Shared by all three classes here. Monitor locks are reentrant, so a listener running
        /// under this lock can call back into the center on the same thread without blocking
        /// itself.
        /// </summary>
        internal static object LockObj { get; private set; }

        /// <summary>
        /// Entries are created by the first AddListener, AddSingleListener or GetNotification for a
        /// key and are never removed, so a key keeps its entry after its last listener goes.
        /// </summary>
        private Dictionary<string, NotificationData> notificationTable;
        internal NotificationCenterProcessor ncProcessor;

        private static NotificationCenter instance = null;

        private NotificationCenter(int pStartSize = 512) {
            notificationTable = new Dictionary<string, NotificationData>(pStartSize);
            ncProcessor = NotificationCenterProcessor.Instance;
        }

        static NotificationCenter() {
            NotificationCenter.LockObj = new object();
        }

        /// <summary>
        /// Created lazily on first access. Creating it also creates the processor GameObject
        /// through NotificationCenterProcessor.Instance, whose Awake records the current thread as
        /// the one that dispatches directly.
        /// </summary>
        public static NotificationCenter Instance {
            get {
                if (instance == null) {
                    instance = new NotificationCenter();
                }
                return instance;
            }
        }

        /// <summary>
        /// Does nothing when no entry exists for the key, and nothing is queued then, even if a
        /// listener is added before the next frame. On the recorded thread, listeners run before
        /// this returns. From any other thread, the call is queued and reads the listener set only
        /// when the processor's Update runs it, so the listeners present at that moment are the
        /// ones called.
        /// </summary>
        public void Notify(string pKey) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    if (ncProcessor.UnityThreadId == Thread.CurrentThread.ManagedThreadId) {
                        notData.Notify();
                    } else {
                        ncProcessor.AddDelegate(() => { notData.Notify(); });
                    }
                }
            }
        }

        /// <summary>
        /// Same path as the parameterless overload. The type arguments, not the runtime types of
        /// the values, select the listeners: Notify("k", 5) infers Param0 = int and reaches only
        /// listeners typed for int.
        /// </summary>
        public void Notify<Param0>(string pKey, Param0 pParam0) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    if (ncProcessor.UnityThreadId == Thread.CurrentThread.ManagedThreadId) {
                        notData.Notify<Param0>(pParam0);
                    } else {
                        ncProcessor.AddDelegate(() => { notData.Notify<Param0>(pParam0); });
                    }
                }
            }
        }

        public void Notify<Param0, Param1>(string pKey, Param0 pParam0, Param1 pParam1) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    if (ncProcessor.UnityThreadId == Thread.CurrentThread.ManagedThreadId) {
                        notData.Notify<Param0, Param1>(pParam0, pParam1);
                    } else {
                        ncProcessor.AddDelegate(() => { notData.Notify<Param0, Param1>(pParam0, pParam1); });
                    }
                }
            }
        }

        public void Notify<Param0, Param1, Param2>(string pKey, Param0 pParam0, Param1 pParam1, Param2 pParam2) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    if (ncProcessor.UnityThreadId == Thread.CurrentThread.ManagedThreadId) {
                        notData.Notify<Param0, Param1, Param2>(pParam0, pParam1, pParam2);
                    } else {
                        ncProcessor.AddDelegate(() => { notData.Notify<Param0, Param1, Param2>(pParam0, pParam1, pParam2); });
                    }
                }
            }
        }

        /// <summary>
        /// Adding the same delegate twice stores two registrations, because each is wrapped in its
        /// own DelegateData. It is then called twice per notification.
        /// </summary>
        public void AddListener(string pKey, NotifyDelegate pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified);
            }
        }

        /// <summary>
        /// A count of 1 removes the listener after the first notification that actually calls it.
        /// Notifications with other parameter types leave it in place.
        /// </summary>
        public void AddSingleListener(string pKey, NotifyDelegate pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified, 1);
            }
        }

        public void AddListener<Param0>(string pKey, NotifyDelegate<Param0> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified);
            }
        }

        public void AddSingleListener<Param0>(string pKey, NotifyDelegate<Param0> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified, 1);
            }
        }

        public void AddListener<Param0, Param1>(string pKey, NotifyDelegate<Param0, Param1> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified);
            }
        }

        public void AddSingleListener<Param0, Param1>(string pKey, NotifyDelegate<Param0, Param1> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified, 1);
            }
        }

        public void AddListener<Param0, Param1, Param2>(string pKey, NotifyDelegate<Param0, Param1, Param2> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified);
            }
        }

        public void AddSingleListener<Param0, Param1, Param2>(string pKey, NotifyDelegate<Param0, Param1, Param2> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey, true);
                notData.AddDelegate(pNotified, 1);
            }
        }

        /// <summary>
        /// Removes at most one registration whose delegate equals pNotified. An unknown key or
        /// delegate is ignored, and the key's entry stays in the table.
        /// </summary>
        public void RemoveListener(string pKey, NotifyDelegate pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    notData.RemoveDelegate(pNotified);
                }
            }
        }

        public void RemoveListener<Param0>(string pKey, NotifyDelegate<Param0> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    notData.RemoveDelegate(pNotified);
                }
            }
        }

        public void RemoveListener<Param0, Param1>(string pKey, NotifyDelegate<Param0, Param1> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    notData.RemoveDelegate(pNotified);
                }
            }
        }

        public void RemoveListener<Param0, Param1, Param2>(string pKey, NotifyDelegate<Param0, Param1, Param2> pNotified) {
            lock (LockObj) {
                NotificationData notData = GetNotificationData(pKey);

                if (notData != null) {
                    notData.RemoveDelegate(pNotified);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown key unless pAddNew is true. In that case a new, empty entry
        /// is stored under the key and returned.
        /// </summary>
        private NotificationData GetNotificationData(string pKey, bool pAddNew = false) {
            NotificationData notData = null;

            if (notificationTable.ContainsKey(pKey)) {
                notData = notificationTable[pKey];
            } else if (pAddNew == true) {
                notData = new NotificationData(pKey);
                notificationTable[pKey] = notData;
            }

            return notData;
        }

        /// <summary>
        /// Creates the key's entry if it does not exist yet, so the returned Notification and any
        /// later listeners share the same NotificationData.
        /// </summary>
        public Notification GetNotification(string pKey) {
            NotificationData notData = GetNotificationData(pKey, true);
            Notification notification = new Notification(pKey, notData);

            return notification;
        }
    }

    /// <summary>
    /// Listener set for one key. Listeners of every arity live in one collection as DelegateData,
    /// each pairing a delegate with its remaining call count.
    /// </summary>
    internal class NotificationData {

        const int MAX_AUXILIAR_LIST_SIZE = 35;
        const int INITIAL_AUXILIAR_LIST_SIZE = 10;

        /// <summary>
        /// Copy of Callbacks refilled at the start of each dispatch. Listeners can add or remove
        /// listeners during a call without changing the collection being iterated.
        /// </summary>
        private List<DelegateData> auxiliarCallbackList;
        private int auxiliarCallbackListCount;
        /// <summary>
        /// Nonzero while a dispatch of this entry is running. A Notify of any arity on the same
        /// entry, made from inside one of its listeners, then returns without calling anyone.
        /// </summary>
        private int notificationCount;

        internal NotificationData(string pKey) {
            this.Key = pKey;
            this.Callbacks = new HashSet<DelegateData>();
            this.auxiliarCallbackList = new List<DelegateData>(INITIAL_AUXILIAR_LIST_SIZE);
            this.notificationCount = 0;
        }

        public string Key { get; private set; }

        /// <summary>
        /// A HashSet of DelegateData, which has no equality override, so every registration is a
        /// distinct member. Enumeration order, and therefore call order, is not guaranteed to
        /// follow the order of adding.
        /// </summary>
        private ICollection<DelegateData> Callbacks { get; set; }

        /// <summary>
        /// A pCount of -1 means no limit. A positive count is the number of calls before the
        /// registration removes itself.
        /// </summary>
        internal void AddDelegate(Delegate pDelegate, int pCount = -1) {
            lock (NotificationCenter.LockObj) {
                this.Callbacks.Add(new DelegateData(pDelegate, pCount));
            }
        }

        /// <summary>
        /// Delegate equality matches delegates with the same target and method. The loop stops at
        /// the first match, so one call undoes one registration.
        /// </summary>
        internal void RemoveDelegate(Delegate pDelegate) {
            lock (NotificationCenter.LockObj) {
                DelegateData foundData = null;

                foreach (DelegateData delData in this.Callbacks) {
                    if (delData.Callback == pDelegate) {
                        foundData = delData;
                        break;
                    }
                }

                if (foundData != null) {
                    this.Callbacks.Remove(foundData);
                }
            }
        }

        /// <summary>
        /// Reuses the list's storage between dispatches instead of allocating a new copy each time.
        /// </summary>
        private void CopyToAuxiliarArray() {
            this.auxiliarCallbackList.Clear();
            foreach (DelegateData delData in Callbacks) {
                this.auxiliarCallbackList.Add(delData);
            }
        }

        /// <summary>
        /// Counts of -1 never change. For example, a single listener starts at 1, drops to 0 after
        /// its call and leaves Callbacks; the copy still holds it, so the running loop is not
        /// disturbed.
        /// </summary>
        private void UpdateCount(DelegateData delData) {
            if (delData.Count > 0) {
                delData.Count--;
                if (delData.Count == 0) {
                    this.Callbacks.Remove(delData);
                }
            }
        }

        /// <summary>
        /// Listeners removed during this loop are still called if they were in the copy. Listeners
        /// added during it wait for the next notification.
        /// </summary>
        public void Notify() {
            if (this.notificationCount <= 0) {
                lock (NotificationCenter.LockObj) {
                    this.notificationCount++;

                    this.CopyToAuxiliarArray();
                    for (int i = 0; i < auxiliarCallbackList.Count; i++) {
                        DelegateData delData = auxiliarCallbackList[i];

                        // Listeners of every arity share one set per key; each firing calls only
                        // those of its own parameter types.
                        NotifyDelegate call = delData.Callback as NotifyDelegate;
                        if (call == null) {
                            continue;
                        }
                        call();

                        // Reached only after the listener returns normally, so a listener that
                        // throws keeps its count.
                        UpdateCount(delData);
                    }

                    this.notificationCount--;
                }
            }
        }

        /// <summary>
        /// Same copy-and-filter loop as Notify(). Only listeners whose delegate converts to
        /// NotifyDelegate&lt;Param0&gt; are called, and only they use up a single-use count.
        /// </summary>
        public void Notify<Param0>(Param0 pParam0) {
            if (this.notificationCount <= 0) {
                this.notificationCount++;

                lock (NotificationCenter.LockObj) {
                    this.CopyToAuxiliarArray();

                    for (int i = 0; i < this.auxiliarCallbackList.Count; i++) {
                        DelegateData delData = this.auxiliarCallbackList[i];

                        NotifyDelegate<Param0> call = delData.Callback as NotifyDelegate<Param0>;
                        if (call == null) {
                            continue;
                        }
                        call(pParam0);

                        UpdateCount(delData);
                    }
                }

                this.notificationCount--;
            }
        }

        /// <summary>
        /// Two-parameter form of the same loop, matching listeners of type
        /// NotifyDelegate&lt;Param0, Param1&gt;.
        /// </summary>
        public void Notify<Param0, Param1>(Param0 pParam0, Param1 pParam1) {
            if (this.notificationCount <= 0) {
                this.notificationCount++;

                lock (NotificationCenter.LockObj) {
                    this.CopyToAuxiliarArray();

                    for (int i = 0; i < this.auxiliarCallbackList.Count; i++) {
                        DelegateData delData = this.auxiliarCallbackList[i];

                        NotifyDelegate<Param0, Param1> call = delData.Callback as NotifyDelegate<Param0, Param1>;
                        if (call == null) {
                            continue;
                        }
                        call(pParam0, pParam1);

                        UpdateCount(delData);
                    }
                }

                this.notificationCount--;
            }
        }

        /// <summary>
        /// Three-parameter form of the same loop, matching listeners of type
        /// NotifyDelegate&lt;Param0, Param1, Param2&gt;.
        /// </summary>
        public void Notify<Param0, Param1, Param2>(Param0 pParam0, Param1 pParam1, Param2 pParam2) {
            if (this.notificationCount <= 0) {
                this.notificationCount++;

                lock (NotificationCenter.LockObj) {
                    this.CopyToAuxiliarArray();

                    for (int i = 0; i < this.auxiliarCallbackList.Count; i++) {
                        DelegateData delData = this.auxiliarCallbackList[i];

                        NotifyDelegate<Param0, Param1, Param2> call = delData.Callback as NotifyDelegate<Param0, Param1, Param2>;
                        if (call == null) {
                            continue;
                        }
                        call(pParam0, pParam1, pParam2);

                        UpdateCount(delData);
                    }
                }

                this.notificationCount--;
            }
        }

        /// <summary>
        /// Count is mutable so that UpdateCount can decrement it in place while the same object
        /// sits in both Callbacks and the copy.
        /// </summary>
        private class DelegateData {

            public DelegateData(Delegate pDelegate, int pCount) {
                this.Callback = pDelegate;
                this.Count = pCount;
            }

            public Delegate Callback { get; private set; }

            public int Count { get; set; }
        }
    }

    /// <summary>
    /// Runs queued notifications on the thread that created it. Unity calls its Update once per
    /// frame while the component is on an active GameObject.
    /// </summary>
    internal class NotificationCenterProcessor : MonoBehaviour {

        private static NotificationCenterProcessor instance = null;
        public NotificationCenterProcessor() : base() { }

        public static NotificationCenterProcessor Instance {
            get {
                // ReferenceEquals bypasses UnityEngine.Object's overloaded == operator. The check
                // therefore only asks whether an instance was ever assigned.
                if (object.ReferenceEquals(NotificationCenterProcessor.instance, null)) {
                    GameObject NCProcessorObj = new GameObject("_NotificationCenterProcessor");
                    NotificationCenterProcessor.instance = NCProcessorObj.AddComponent<NotificationCenterProcessor>();
                    // Keeps the object across scene loads, so queued notifications continue to be
                    // delivered after a scene change.
                    DontDestroyOnLoad(NCProcessorObj);
                }

                return NotificationCenterProcessor.instance;
            }
        }

        /// <summary>
        /// A multicast delegate used as the queue. += appends, so invocation follows the order of
        /// the AddDelegate calls.
        /// </summary>
        private Action MainThreadDelegates;
        /// <summary>
        /// Only compared against zero in Update, to tell whether anything is queued.
        /// </summary>
        private int delegateCount;

        /// <summary>
        /// Stays -1 until Awake. Awake runs inside AddComponent for a new, active GameObject, so
        /// Instance returns the processor with the thread id already set.
        /// </summary>
        private int threadId = -1;
        public int UnityThreadId { get { return this.threadId; } }

        /// <summary>
        /// Callable from any thread. Taking LockObj keeps each append and count increment in step
        /// with Update's clearing.
        /// </summary>
        public void AddDelegate(Action pDelegate) {
            lock (NotificationCenter.LockObj) {
                this.MainThreadDelegates += pDelegate;
                this.delegateCount++;
            }
        }

        private void Awake() {
            this.threadId = Thread.CurrentThread.ManagedThreadId;

            this.delegateCount = 0;
        }

        private void Update() {
            // Holding LockObj while the queue runs means listeners called from here re-enter the
            // lock on the same thread. AddDelegate calls from other threads wait until the batch
            // finishes.
            lock (NotificationCenter.LockObj) {
                if (this.delegateCount > 0) {
                    // Queued calls run in the order they were added, all in one frame. The queue
                    // is cleared after them even when one throws, so none of them runs twice.
                    try {
                        this.MainThreadDelegates();
                    } finally {
                        this.MainThreadDelegates = null;
                        this.delegateCount = 0;
                    }
                }
            }
        }
    }
}
