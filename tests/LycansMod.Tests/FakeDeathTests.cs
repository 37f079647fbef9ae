/*
 * Plays the fake-death mod through the host and checks what the game and GUI print, along with the
 * shared FakeDeathState on the hub's carrier. Alice, player 0, acts with J, and Bob, player 1,
 * acts through the host's action request. Until gives when a player's lie ends and ReadyAt when
 * the next one may start, with 0 meaning none. Out swaps Console output for a StringWriter to
 * capture a step's text. Tests that change settings or the language set them back, since later
 * tests share them.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LycansMod.FakeDeath;
using LycansMods.Shared;
using TMPro;
using UnityEngine;
using Xunit;
using static GameState.EGameState;

// The mod's state is static: loaded once, as the example loads it; each test starts a round.
public class FakeDeathTests
{
    static FakeDeathTests() => Host.Start();
    static PlayerController Alice => PlayerController.Local;
    static FakeDeathState State => ModNetworkHub.Carrier.GetComponent<FakeDeathState>();
    static float Now => Host.Runner.SimulationTime;
    static void Enter(GameState.EGameState state) => GameManager.Instance.SetState(state);
    static string Frame(float seconds, params KeyCode[] keys) => Out(() => Host.Frame(seconds, keys));
    static string J(float seconds = 0f) => Frame(seconds, KeyCode.J);
    /// <summary>
    /// F8 twice: the first frame opens the panel and draws it once, and the second closes it before
    /// OnGUI.
    /// </summary>
    static string Panel() => Frame(0f, KeyCode.F8) + Frame(0f, KeyCode.F8);
    static BepInEx.Configuration.ConfigEntry<float> Setting(string key) => Host.Plugin.Config.Bind("Général", key, 0f, "");

    static void Round() { Enter(ROUND_START); Enter(ROUND); Frame(0f); }

    static string Out(Action action)
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        action();
        return output.ToString();
    }

    [Fact]
    public void Loading()
    {
        Round();
        string panel = Panel();
        Assert.Contains("[x] Lycans Fake Death", panel);
        Assert.Contains("1 <12> 120", panel);
        Assert.Contains("0 <60> 300", panel);
        Debug.isDebugBuild = false;
        // A second plugin made outside a development build must leave the panel as it was.
        new GameObject("BepInEx").AddComponent<Plugin>();
        Debug.isDebugBuild = true;
        Assert.Equal(panel, Panel());
    }

    [Fact]
    public void LyingDown()
    {
        Round();
        string first = J();
        Assert.Contains("animation 1 = True", first);
        // Slots 32 and -32 are out of range: the writes are dropped and the reads give 0.
        State.SetUntil(32, 1f);
        State.SetReadyAt(-32, 1f);
        Assert.Equal(0f, State.Until(32) + State.ReadyAt(-32));
        Assert.Equal(Now + 12f, State.Until(0));
        // A lie from now lasts 12 s, and the 60 s recharge counts from its end: 12 + 60 = 72 s.
        Assert.Equal(Now + 12f + 60f, State.ReadyAt(0));
        Round();
        Assert.Contains("fake_deaths = " + (int.Parse(Regex.Match(first, @"fake_deaths = (\d+)").Groups[1].Value) + 1), J());
    }

    [Fact]
    public void WhileLying()
    {
        Round();
        J();
        Assert.False(Alice.IsCanMove());
        Assert.Empty(Out(() => { Alice.Interact(); Alice.ActionInput(true); Alice.ActionInput(false); }));
        // 4 s into the 12 s lie, the HUD shows 8 s left.
        Assert.Contains("J: get up · 8 s", Frame(4f));
    }

    [Fact]
    public void GettingUp()
    {
        Round();
        J();
        J(5f);
        // Getting up 5 s in starts the 60 s recharge from that moment, not from the planned end.
        Assert.Equal(Now + 60f, State.ReadyAt(0));
        // A second later, J is refused and shows 59 s left.
        Assert.Contains("Recharging: 59 s", J(1f));
        Assert.Equal(0f, State.Until(0));
        Round();
        J();
        Assert.Contains("animation 1 = False", Frame(12f));
    }

    [Fact]
    public void HostRefusals()
    {
        PlayerController bob = Host.Other;
        void Toggle() => ActionRequests.Request("fake-death.toggle", bob, 0, default);
        // Each case sets one condition, asks for Bob's lie, undoes the condition and expects no
        // lie.
        void Refused(Action change, Action undo)
        {
            Round();
            change();
            Toggle();
            undo();
            Assert.Equal(0f, State.Until(1));
        }
        Refused(() => bob.IsDead = true, () => bob.IsDead = false);
        Refused(() => bob.Item = new Item(), () => bob.Item = null);
        Refused(() => bob.IsClimbing = true, () => bob.IsClimbing = false);
        Refused(() => Enter(MEETING_START), () => Enter(ROUND));
        Toggle();
        Assert.NotEqual(0f, State.Until(1));
    }

    [Fact]
    public void RoundAndMeetingStart()
    {
        Round();
        J();
        Enter(ROUND);
        Assert.NotEqual(0f, State.Until(0));
        // Meeting start ends the lie and starts the 60 s recharge; round start then clears it.
        Enter(MEETING_START);
        Assert.Equal(0f, State.Until(0));
        Assert.Equal(Now + 60f, State.ReadyAt(0));
        Enter(ROUND_START);
        Assert.Equal(0f, State.ReadyAt(0));
    }

    [Fact]
    public void SettingsClamped()
    {
        Setting("DureeSecondes").Value = 500f;
        Setting("RechargeSecondes").Value = -5f;
        Round();
        J();
        // Duration 500 is clamped to 120 and recharge -5 to 0, so she is ready at now + 120 + 0.
        Assert.Equal(Now + 120f, State.ReadyAt(0));
        Round();
        Frame(0f, KeyCode.F8);
        J();
        Frame(0f, KeyCode.F8);
        Assert.Equal(0f, State.Until(0));
        // Drawing the slider wrote the clamped 120 back to the setting.
        Assert.Equal(120f, Setting("DureeSecondes").Value);
        Setting("RechargeSecondes").Value = 60f;
        Setting("DureeSecondes").Value = 12f;
    }

    [Fact]
    public void Languages()
    {
        Round();
        J();
        Application.systemLanguage = SystemLanguage.German;
        Assert.Contains("J: aufstehen · 12 s", Frame(0f));
        Assert.Contains("Empty-handed", Panel());
        Application.systemLanguage = SystemLanguage.English;
    }

    [Fact]
    public void WorldTextFonts()
    {
        TextMeshPro Label(GameObject over) => WorldText.Create(over.transform, default, 1f, default, "Alice");
        Assert.Null(Label(Alice.gameObject));
        TMP_Settings.defaultFontAsset = new TMP_FontAsset();
        TMP_FontAsset hint = GameManager.Instance.gameUI.actionShortcut.GetComponent<TextMeshProUGUI>().font = new TMP_FontAsset();
        Assert.Same(hint, Label(Alice.gameObject).font);
        GameObject gone = new GameObject("Détruit");
        UnityEngine.Object.Destroy(gone);
        int objects = Resources.FindObjectsOfTypeAll<GameObject>().Length;
        Assert.Null(Label(gone));
        // Over a destroyed object, Create gives null and leaves no new GameObject behind.
        Assert.Equal(objects, Resources.FindObjectsOfTypeAll<GameObject>().Length);
    }

    [Fact]
    public void RulesByPriorityFirstDecisionWins()
    {
        CanMoveDecision high = CanMoveDecision.Allow, low = CanMoveDecision.Allow;
        string order = "";
        CanMoveRules.Decide(100, "high", p => high);
        CanMoveRules.Decide(1, "low", p => low);
        InteractRules.Before(100, "high", c => order += "h");
        InteractRules.Before(1, "low", c => order += "l");
        Round();
        // Neither rule sets Handled, so both run and the game's Interact prints.
        Assert.Contains("Alice interagit.", Out(Alice.Interact));
        J();
        Assert.True(Alice.IsCanMove());
        high = CanMoveDecision.NoOpinion;
        // With high silent, a rule ahead of low denies before low's Allow is reached.
        Assert.False(Alice.IsCanMove());
        low = CanMoveDecision.NoOpinion;
        Assert.Empty(Out(Alice.Interact));
        // While Alice is lying, a rule ahead of low handles Interact, so the second call adds only
        // h.
        Assert.Equal("hlh", order);
    }
}
