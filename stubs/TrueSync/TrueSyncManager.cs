// Stand-in for Photon TrueSync's lockstep runtime on one client: TrueSyncBehaviour (with tsTransform
// following the object's position), TrueSyncManager (a scene component that runs one lockstep tick a
// frame: OnSyncedStart and OnSyncedStartLocalPlayer once for each behaviour, then OnSyncedInput,
// OnPreSyncedUpdate and OnSyncedUpdate on every active one) and TrueSyncInput (one tick's input).
using System.Collections.Generic;
using UnityEngine;

namespace TrueSync
{
    public class TSTransform
    {
        private readonly Transform transform;

        internal TSTransform(Transform transform)
        {
            this.transform = transform;
        }

        /// <summary>
        /// This position is read-only and is converted from the Unity transform on each read, while
        /// TrueSync's TSTransform keeps a settable position of its own.
        /// </summary>
        public TSVector position
        {
            get
            {
                Vector3 p = transform.position;
                return new TSVector(p.x, p.y, p.z);
            }
        }
    }

    public class TrueSyncBehaviour : MonoBehaviour
    {
        internal bool syncedStarted;

        public TSTransform tsTransform
        {
            get { return new TSTransform(transform); }
        }

        public virtual void OnSyncedStart() { }
        public virtual void OnSyncedStartLocalPlayer() { }
        public virtual void OnSyncedInput() { }
        public virtual void OnPreSyncedUpdate() { }
        public virtual void OnSyncedUpdate() { }
    }

    public class TrueSyncManager : MonoBehaviour
    {
        public static FP Time { get; private set; }
        public static FP DeltaTime { get; private set; }

        private void Update()
        {
            // DeltaTime follows Unity's frame time here, while in TrueSync it is the fixed locked
            // time step from its config.
            DeltaTime = UnityEngine.Time.deltaTime;
            TrueSyncBehaviour[] behaviours = FindObjectsOfType<TrueSyncBehaviour>();
            List<TrueSyncBehaviour> fresh = new List<TrueSyncBehaviour>();
            foreach (TrueSyncBehaviour b in behaviours)
            {
                if (!b.syncedStarted)
                {
                    b.syncedStarted = true;
                    fresh.Add(b);
                    b.OnSyncedStart();
                }
            }
            fresh.ForEach(b => b.OnSyncedStartLocalPlayer());
            TrueSyncInput.Clear();
            foreach (TrueSyncBehaviour b in behaviours)
            {
                b.OnSyncedInput();
            }
            foreach (TrueSyncBehaviour b in behaviours)
            {
                b.OnPreSyncedUpdate();
            }
            foreach (TrueSyncBehaviour b in behaviours)
            {
                b.OnSyncedUpdate();
            }
            Time += DeltaTime;
        }

        public static void Reset()
        {
            Time = FP.Zero;
            DeltaTime = FP.Zero;
            TrueSyncInput.Clear();
            TSRandom.Reset();
        }
    }

    public static class TrueSyncInput
    {
        private static readonly Dictionary<byte, int> values = new Dictionary<byte, int>();

        public static void SetInt(byte key, int value) { values[key] = value; }
        public static int GetInt(byte key) { return values.TryGetValue(key, out int v) ? v : 0; }
        public static List<int> GetAllInputs() { return new List<int>(values.Values); }
        internal static void Clear() { values.Clear(); }
    }
}
