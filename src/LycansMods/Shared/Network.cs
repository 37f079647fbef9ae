/*
 * Network helpers shared by the mods. NetworkedWeaving reads and writes floats in a behaviour's
 * weaved state, counting index in 32-bit words from the pointer. ModNetworkHub gathers
 * NetworkBehaviour types and, when GameManager spawns on the host, spawns one carrier object
 * holding one of each, so Register must run before that. ActionRequests maps action names to
 * handlers, and Request runs the handler at once.
 */
using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

namespace LycansMods.Shared
{
    public static unsafe class NetworkedWeaving
    {
        /// <summary>
        /// Reads the word's bits as a float: index 3 reads bytes 12 to 15.
        /// </summary>
        public static float GetFloat(int* ptr, int index) { return *(float*)(ptr + index); }
        public static void SetFloat(int* ptr, int index, float value) { *(float*)(ptr + index) = value; }
    }

    public static class ModNetworkHub
    {
        private static readonly List<Type> Types = new List<Type>();

        static ModNetworkHub()
        {
            On.GameManager.Spawned += (orig, self) =>
            {
                orig(self);
                // Only the host spawns the carrier; the runner brings it to the other peers.
                if (!self.Object.HasStateAuthority) return;
                GameObject go = new GameObject("ModNetworkHub");
                NetworkObject carrier = go.AddComponent<NetworkObject>();
                Types.ForEach(type => go.AddComponent(type));
                // Carrier is set only here, so it stays null on a peer without state authority.
                Carrier = self.Runner.Spawn(carrier);
            };
        }

        public static NetworkObject Carrier { get; private set; }

        public static void Register<T>() where T : NetworkBehaviour { Types.Add(typeof(T)); }
    }

    public static class ActionRequests
    {
        public delegate void Handler(PlayerController player, int value, Vector3 position);

        private static readonly Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>();

        /// <summary>
        /// Registering the same action again replaces its earlier handler.
        /// </summary>
        public static void Register(string action, Handler handler) { Handlers[action] = handler; }

        public static void Request(string action, PlayerController player, int value, Vector3 position)
        {
            Handler handler;
            if (Handlers.TryGetValue(action, out handler)) handler(player, value, position);
            else Log.Warning("[ActionRequests] Action inconnue : " + action);
        }
    }
}
