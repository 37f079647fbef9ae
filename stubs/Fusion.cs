// Stand-in for Photon Fusion: a runner that spawns network objects with zeroed weaved state.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Fusion
{
    public sealed class NetworkBehaviourWeavedAttribute : Attribute
    {
        public readonly int Words;
        public NetworkBehaviourWeavedAttribute(int words) { Words = words; }
    }

    public struct NetworkBool
    {
        private bool _value;
        public static implicit operator bool(NetworkBool b) { return b._value; }
        public static implicit operator NetworkBool(bool b) { return new NetworkBool { _value = b }; }
    }

    public class NetworkObject : MonoBehaviour { public bool HasStateAuthority, IsValid; }

    public unsafe class NetworkBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner;
        public NetworkObject Object;
        public int* Ptr;
        public virtual void Spawned() { }
    }

    public unsafe class NetworkRunner
    {
        public float SimulationTime;
        public bool IsServer;

        /// <summary>
        /// Spawns the given object itself, where Fusion's Spawn makes a new instance from a prefab,
        /// and gives each behaviour zeroed state before any Spawned call.
        /// </summary>
        public NetworkObject Spawn(NetworkObject obj)
        {
            obj.HasStateAuthority = IsServer;
            obj.IsValid = true;
            NetworkBehaviour[] behaviours = obj.gameObject.components.OfType<NetworkBehaviour>().ToArray();
            foreach (NetworkBehaviour b in behaviours)
            {
                b.Runner = this;
                b.Object = obj;
                int words = b.GetType().GetCustomAttributes(false).OfType<NetworkBehaviourWeavedAttribute>().Sum(w => w.Words);
                b.Ptr = (int*)GCHandle.Alloc(new int[words], GCHandleType.Pinned).AddrOfPinnedObject();
            }
            foreach (NetworkBehaviour b in behaviours) b.Spawned();
            return obj;
        }
    }
}
