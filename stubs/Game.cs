// Stand-in for the game, printing what a player sees or hears, and (namespace On) its MonoMod hooks.
using System;
using Fusion;
using UnityEngine;

public class GameState { public enum EGameState { ROUND_START, ROUND, MEETING_START } }
public class Item { }
public class PlayerData { public string Username; }
public class GameUI : MonoBehaviour { public GameObject actionShortcut; }

public class GameManager : NetworkBehaviour
{
    public static GameManager Instance;
    public static GameState.EGameState LocalGameState;
    public GameUI gameUI;

    public void SetState(GameState.EGameState state) { On.GameManager.Hooked((self, s) => LocalGameState = s)(this, state); }
    public override void Spawned() { On.GameManager.Hooked(self => Instance = self)(this); }

    public static void Rpc_BroadcastFollowSound(NetworkRunner runner, string sound, Vector3 position, float range, float volume) { Console.WriteLine("[Jeu] Son " + sound); }
}

public class PlayerController : NetworkBehaviour
{
    public static PlayerController Local;
    public static readonly int Dead = 1;
    public int Index;
    public NetworkBool IsDead, IsClimbing;
    public Item Item;
    public PlayerData PlayerData = new PlayerData();

    public bool IsCanMove() { return On.PlayerController.Hooked(self => !self.IsDead)(this); }
    public void Interact() { On.PlayerController.HookedInteract(self => Console.WriteLine("[Jeu] " + self.PlayerData.Username + " interagit."))(this); }
    public void ActionInput(bool isPrimary) { On.PlayerController.Hooked((self, p) => Console.WriteLine("[Jeu] " + self.PlayerData.Username + " agit."))(this, isPrimary); }
    private void Update() { On.PlayerController.HookedUpdate(self => { })(this); }

    public void UpdateAnimation(int id, bool value) { Console.WriteLine("[Jeu] " + PlayerData.Username + " : animation " + id + " = " + value); }
}

namespace On
{
    using Manager = global::GameManager;
    using Player = global::PlayerController;

    internal static class Hooks
    {
        // The last hook added runs outermost and reaches the method's own body through orig.
        internal static T Chain<H, T>(H hooks, T body, Func<H, T, T> wrap) where H : Delegate
        {
            if (hooks != null) foreach (H h in hooks.GetInvocationList()) body = wrap(h, body);
            return body;
        }
    }

    public static class GameManager
    {
        public static event Action<Action<Manager, GameState.EGameState>, Manager, GameState.EGameState> SetState;
        public static event Action<Action<Manager>, Manager> Spawned;
        internal static Action<Manager, GameState.EGameState> Hooked(Action<Manager, GameState.EGameState> body) { return Hooks.Chain(SetState, body, (h, o) => (s, st) => h(o, s, st)); }
        internal static Action<Manager> Hooked(Action<Manager> body) { return Hooks.Chain(Spawned, body, (h, o) => s => h(o, s)); }
    }

    public static class PlayerController
    {
        public static event Func<Func<Player, bool>, Player, bool> IsCanMove;
        public static event Action<Action<Player, bool>, Player, bool> ActionInput;
        public static event Action<Action<Player>, Player> Interact, Update;
        internal static Func<Player, bool> Hooked(Func<Player, bool> body) { return Hooks.Chain(IsCanMove, body, (h, o) => s => h(o, s)); }
        internal static Action<Player, bool> Hooked(Action<Player, bool> body) { return Hooks.Chain(ActionInput, body, (h, o) => (s, p) => h(o, s, p)); }
        internal static Action<Player> HookedInteract(Action<Player> body) { return Hooks.Chain(Interact, body, (h, o) => s => h(o, s)); }
        internal static Action<Player> HookedUpdate(Action<Player> body) { return Hooks.Chain(Update, body, (h, o) => s => h(o, s)); }
    }
}
