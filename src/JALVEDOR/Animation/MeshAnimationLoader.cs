/*
 * Turns serialized animation bytes into MeshAnimationGroup objects per unit id and caches them for
 * reuse. Requests not already cached register their callback in a CallbackBucket and join a queue
 * unless that id is already queued or loading. Only one decoding coroutine runs at a time, with
 * loadingSoldierID marking the unit in progress and 0 meaning idle. When a group finishes it is
 * cached, every waiting callback for that id runs and is cleared, and the next queued item starts.
 */
using JALVEDOR.Animation.Data;
using JALVEDOR.Animation.Serializer;
using JALVEDOR.Asset;
using JALVEDOR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace JALVEDOR.Animation
{
    public class MeshAnimationLoader
    {
        private static MeshAnimationLoader instance;
        private Dictionary<int, MeshAnimationGroup> cachedGroups;
        private CallbackBucket<int, Action<MeshAnimationGroup>> callbacks;
        private Queue<QueueInfo> loadQueue;
        /// <summary>
        /// 0 means nothing is loading, so a unit id of 0 cannot be told apart from idle.
        /// </summary>
        private int loadingSoldierID;
        private MonoBehaviourUtility monoInstance;


        /// <summary>
        /// Equality looks only at UnitId, so loadQueue.Contains finds an earlier request for the
        /// same unit whatever its bytes.
        /// </summary>
        private struct QueueInfo : IEquatable<QueueInfo>
        {
            public QueueInfo(int pUnitId, byte[] pAnimationData) : this()
            {
                this.UnitId = pUnitId;
                this.AnimationData = pAnimationData;
            }

            public static QueueInfo None
            {
                get { return new QueueInfo(0, null); }
            }

            public int UnitId { get; set; }
            public byte[] AnimationData { get; set; }

            public bool Equals(QueueInfo other)
            {
                return this.UnitId == other.UnitId;
            }

            public override bool Equals(object obj)
            {
                if (obj == null || obj.GetType() != typeof(QueueInfo))
                {
                    return false;
                }
                QueueInfo other = (QueueInfo)obj;
                return this.Equals(other);
            }

            public override int GetHashCode()
            {

                // Example: UnitId 3 with 100 bytes gives (3 << 16) + 100 = 196708.
                return (this.UnitId << 16) + this.AnimationData.Length;
            }

            public static bool operator ==(QueueInfo a, QueueInfo b)
            {
                return a.Equals(b);
            }

            public static bool operator !=(QueueInfo a, QueueInfo b)
            {
                return !(a == b);
            }
        }

        private MeshAnimationLoader()
        {
            this.cachedGroups = new Dictionary<int, MeshAnimationGroup>();
            this.callbacks = new CallbackBucket<int, Action<MeshAnimationGroup>>();
            this.loadQueue = new Queue<QueueInfo>();
            this.monoInstance = MonoBehaviourUtility.Instance;

        }

        public static MeshAnimationLoader Instance {
            get {
                if (instance == null)
                {
                    instance = new MeshAnimationLoader();
                }
                return instance;
            }
        }

        public MeshAnimationGroup GetAnimationGroupFromCache(int pSoldierId)
        {
            if (cachedGroups.ContainsKey(pSoldierId) && cachedGroups[pSoldierId] != null)
            {
                return cachedGroups[pSoldierId];
            }
            return null;
        }

        /// <summary>
        /// A cached group is passed to pCallback synchronously, before this method returns.
        /// </summary>
        public void LoadAnimationGroup(int pUnitId, byte[] pAnimationData, Action<MeshAnimationGroup> pCallback)
        {
            if (cachedGroups.ContainsKey(pUnitId) && cachedGroups[pUnitId] != null)
            {
                if (pCallback != null)
                {
                    pCallback(cachedGroups[pUnitId]);
                }
            }
            else {
                if (pCallback != null)
                {
                    callbacks.Add(pUnitId, pCallback);
                }
                var newQueueInfo = new QueueInfo(pUnitId, pAnimationData);
                // A repeat request for a unit already queued or loading only adds its callback;
                // its bytes are dropped.
                if (!loadQueue.Contains(newQueueInfo) && loadingSoldierID != newQueueInfo.UnitId)
                {
                    loadQueue.Enqueue(newQueueInfo);
                }
            }
            // Runs on both branches; it does nothing while the queue is empty or a load is active.
            TryProcessQueue();
        }

        private void TryProcessQueue()
        {
            if (loadQueue.Count < 1)
            {
                return;
            }
            // Allows a single active load; later requests wait in the queue.
            if (loadingSoldierID == 0)
            {
                var queueInfo = loadQueue.Dequeue();
                loadingSoldierID = queueInfo.UnitId;
                monoInstance.StartCoroutine(DeserializeBinary(queueInfo.UnitId, queueInfo.AnimationData));
            }
        }

        private IEnumerator DeserializeBinary(int pSoldierId, byte[] binaryData)
        {
            MeshAnimationGroupSerializable groupSerializable = MeshAnimationProtobufHelper.DeserializeProtoObject<MeshAnimationGroupSerializable>(binaryData);

            MeshAnimationGroupData groupData = new MeshAnimationGroupData(groupSerializable);
            // Release the deserialized data once it has been converted
            groupSerializable.animations.Clear();
            groupSerializable = null;

            MeshAnimationGroup group = null;
            // The group may arrive inside the nested coroutine or afterwards, so the loop below
            // waits until it is non-null.
            yield return monoInstance.StartCoroutine(groupData.GetAnimationGroup(delegate(MeshAnimationGroup groupResult)
            {
                group = groupResult;
            }));
            while (group == null)
            {
                yield return null;
            }
            // Caching before running the callbacks means a callback that asks for the same unit
            // again hits the cache instead of being added to the list being iterated.
            cachedGroups[pSoldierId] = group;

            groupData = null;

            if (callbacks.Count(pSoldierId) > 0)
            {
                List<Action<MeshAnimationGroup>> callbackList = callbacks.Get(pSoldierId);
                foreach (Action<MeshAnimationGroup> callback in callbackList)
                {
                    if (callback != null)
                    {
                        callback(group);
                    }
                }
                // Cleared only after every waiter has been called, so none is lost or called
                // twice.
                callbacks.Clear(pSoldierId);
            }
            // Reset before TryProcessQueue so the next queued unit can start.
            loadingSoldierID = 0;
            TryProcessQueue();
        }
    }
}
