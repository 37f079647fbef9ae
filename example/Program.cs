// The start: the host loads the mod and plays a round.
using System;
using Fusion;
using LycansMod.FakeDeath;
using LycansMods.Shared;
using TMPro;
using UnityEngine;
using static GameState.EGameState;

Host.Start();
GameManager game = GameManager.Instance;
game.SetState(ROUND_START);
game.SetState(ROUND);
// Frame adds the seconds to simulation time, then plays one frame with those keys down; at t = 1
// s, J lays Alice down.
Host.Frame(1f, KeyCode.J);
Host.Frame(4f);
// At t = 6 s, J gets her up early, and the 60 s recharge counts from here, so it ends at t = 66 s.
Host.Frame(1f, KeyCode.J);
// At t = 8 s she is still recharging, so J does not lay her down.
Host.Frame(2f, KeyCode.J);
// At t = 68 s, F8 opens the settings panel, so J at t = 69 s is ignored until F8 closes the panel
// at t = 70 s.
Host.Frame(60f, KeyCode.F8);
Host.Frame(1f, KeyCode.J);
Host.Frame(1f, KeyCode.F8);
Host.Frame(1f, KeyCode.J);
game.SetState(MEETING_START);
Host.Frame(1f);
game.gameUI.actionShortcut.GetComponent<TextMeshProUGUI>().font = new TMP_FontAsset();
Console.WriteLine("[WorldText] " + WorldText.Create(PlayerController.Local.transform, default, 3f, default, "Alice").text);

// BepInEx loads the plugin, then a development build opens a session.
public static class Host
{
    public static readonly NetworkRunner Runner = new NetworkRunner { IsServer = true };
    public static Plugin Plugin;
    public static PlayerController Other;

    public static void Start()
    {
        Debug.isDebugBuild = true;
        Plugin = new GameObject("BepInEx").AddComponent<Plugin>();
        // GameManager is spawned after the plugin loads because the hub's carrier only gets the
        // network types registered by the time GameManager spawns.
        GameManager game = Spawn<GameManager>("GameManager");
        game.gameUI = new GameObject("GameUI").AddComponent<GameUI>();
        game.gameUI.actionShortcut = new GameObject("ActionShortcut");
        game.gameUI.actionShortcut.AddComponent<TextMeshProUGUI>();
        PlayerController.Local = Spawn<PlayerController>("Alice");
        Other = Spawn<PlayerController>("Bob");
        // This is Bob's slot in the mod's state; Alice keeps 0.
        Other.Index = 1;
    }

    public static void Frame(float seconds, params KeyCode[] keys)
    {
        Runner.SimulationTime += seconds;
        Engine.PlayFrame(keys);
    }

    private static T Spawn<T>(string name) where T : NetworkBehaviour
    {
        GameObject go = new GameObject(name);
        T behaviour = go.AddComponent<T>();
        (behaviour as PlayerController)?.PlayerData.Username = name;
        Runner.Spawn(go.AddComponent<NetworkObject>());
        return behaviour;
    }
}
