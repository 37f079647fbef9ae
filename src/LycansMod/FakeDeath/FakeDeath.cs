/*
 * Lets a living player lie down and look dead for a limited time, with the state-authority host
 * keeping the timers. A key press on the local client sends a toggle request. The host's
 * ToggleServer checks that request and writes an end time and a cooldown time into the networked
 * FakeDeathState. Clients read those times through IsFaking, which blocks movement, interaction
 * and action input and switches on the dead animation. Round and meeting starts make the host
 * clear every fake, and clients only request changes and draw the HUD.
 */
using BepInEx;
using BepInEx.Configuration;
using Fusion;
using LycansMods.Shared;
using UnityEngine;

namespace LycansMod.FakeDeath
{
    /// <summary>
    /// The 64 woven words hold two 32-slot float arrays indexed by player index: slots 0–31 are the
    /// fake-death end times and slots 32–63 are the times when the action is ready again.
    /// </summary>
    [NetworkBehaviourWeaved(64)]
    public sealed class FakeDeathState : NetworkBehaviour
    {
        public const int MaxPlayers = 32;
        /// <summary>
        /// Set by ClearOnHost just before Clear, because Clear has no access to the plugin's
        /// config.
        /// </summary>
        public static float Cooldown;

        public unsafe float Until(int index)
        {
            // Out-of-range indices read as 0, which always counts as expired, so they never fake
            // and never wait.
            if (index < 0 || index >= MaxPlayers) return 0f;
            return NetworkedWeaving.GetFloat(Ptr, index);
        }

        public unsafe void SetUntil(int index, float value)
        {
            if (index >= 0 && index < MaxPlayers) NetworkedWeaving.SetFloat(Ptr, index, value);
        }

        public unsafe float ReadyAt(int index)
        {
            if (index < 0 || index >= MaxPlayers) return 0f;
            return NetworkedWeaving.GetFloat(Ptr, MaxPlayers + index);
        }

        public unsafe void SetReadyAt(int index, float value)
        {
            if (index >= 0 && index < MaxPlayers) NetworkedWeaving.SetFloat(Ptr, MaxPlayers + index, value);
        }

        /// <summary>
        /// Ends every active fake. On a meeting a player who was lying down gets a fresh full
        /// cooldown from now, for example now 200 with a 60 s cooldown gives a ready time of 260.
        /// Players who were not faking keep their cooldown, and a round start wipes all cooldowns.
        /// </summary>
        public void Clear(bool resetCooldowns)
        {
            float now = Runner.SimulationTime;
            for (int i = 0; i < MaxPlayers; i++)
            {
                if (resetCooldowns) SetReadyAt(i, 0f);
                else if (Until(i) > now) SetReadyAt(i, now + Cooldown);
                SetUntil(i, 0f);
            }
        }
    }

    [BepInPlugin(Guid, Name, Version)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Guid = "lycans.fake-death";
        public const string Name = "Lycans Fake Death";
        public const string Version = "1.0.0";
        public const string Status = "test";
        private const string ToggleAction = "fake-death.toggle";
        private const int CanMovePriority = 12, InteractPriority = 8, StatePriority = 181;
        /// <summary>
        /// Last dead-pose state applied per player index, so that the animator is only told when
        /// the state changes.
        /// </summary>
        private static readonly bool[] Shown = new bool[FakeDeathState.MaxPlayers];

        private static ConfigEntry<bool> _enabled;
        private static ConfigEntry<KeyCode> _key;
        private static ConfigEntry<float> _seconds, _cooldown;

        private static FakeDeathState State { get { return ModNetworkHub.Carrier?.GetComponent<FakeDeathState>(); } }
        private static bool Enabled { get { return _enabled != null && _enabled.Value; } }
        /// <summary>
        /// Falls back to 60 s before Awake binds the config, and clamps to 0–300 s like the config
        /// panel slider.
        /// </summary>
        private static float CooldownSeconds { get { return _cooldown == null ? 60f : Mathf.Clamp(_cooldown.Value, 0f, 300f); } }
        private static float MaxSeconds { get { return _seconds == null ? 12f : Mathf.Clamp(_seconds.Value, 1f, 120f); } }

        /// <summary>
        /// A player counts as faking only while still alive and while their end time is later than
        /// the current simulation time. An expired timer therefore ends the fake without any write.
        /// </summary>
        internal static bool IsFaking(PlayerController p)
        {
            FakeDeathState state = State;
            return Enabled && state != null && state.Runner != null && p != null && !p.IsDead
                && state.Until(p.Index) > state.Runner.SimulationTime;
        }

        private void Awake()
        {
            Log.Use(Logger);
            // When the guard refuses, nothing is bound or hooked, and Enabled stays false because
            // _enabled is still null.
            if (!DevMode.Guard(this, Name, Status)) return;

            _enabled = Config.Bind("Général", "Active", true, "Autorise l'action Faire semblant d'être mort.");
            _key = Config.Bind("Général", "Touche", KeyCode.J, "Touche pour s'allonger ou se relever.");
            _seconds = Config.Bind("Général", "DureeSecondes", 12f, "Durée maximale de la fausse mort.");
            _cooldown = Config.Bind("Général", "RechargeSecondes", 60f, "Délai après s'être relevé avant de pouvoir recommencer.");
            Translations.Add("FAKE_DEATH_READY", "Recharge : {0} s", "Recharging: {0} s", "Abklingzeit: {0} s",
                "Recarga: {0} s", "Bekleme: {0} sn", "Ricarica: {0} s");
            Translations.Add("FAKE_DEATH_TITLE", "Fausse mort", "Fake death", "Tot stellen",
                "Muerte fingida", "Sahte ölüm", "Finta morte");
            Translations.Add("FAKE_DEATH_ACTIVE", "{0} : se relever · {1} s", "{0}: get up · {1} s",
                "{0}: aufstehen · {1} s", "{0}: levantarse · {1} s", "{0}: kalk · {1} sn", "{0}: alzati · {1} s");

            ModRegistry.Register(Guid, new[] { "action:fake-death" });
            ModConfigRegistry.RegisterMod(Name, () => _enabled.Value, v => _enabled.Value = v)
                .Chapter("rules", "Se coucher et tromper les joueurs qui cherchent un cadavre.")
                .Wiki("<b>Action</b> · Mains vides, appuie sur la touche configurée (J par défaut) pour te coucher. Tu restes vivant : on peut te tuer pour de bon, et un loup qui te vise voit « Tuer ». Tu ne peux plus bouger, interagir ni viser. Appuie à nouveau pour te relever, ou attends la fin du délai. Au meeting, tu te relèves automatiquement. Il faut ensuite attendre 60 s pour recommencer. Les créatures ne sont pas trompées.",
                    "<b>Action</b> · Empty-handed, press the configured key (J by default) to lie down. You stay alive: you can be killed for real, and a wolf aiming at you sees “Kill”. You can't move, interact or aim. Press again to get up, or wait for the timer. You get up automatically at the meeting. You must then wait 60 s to do it again. Creatures are not fooled.",
                    null, null, null, null)
                .AddFloat("Durée maximale (s)", () => _seconds.Value, v => _seconds.Value = v, 1f, 120f, null)
                .AddFloat("Recharge (s)", () => _cooldown.Value, v => _cooldown.Value = v, 0f, 300f, null);
            ModConfigPanel.EnsureInstalled();
            ModNetworkHub.Register<FakeDeathState>();
            CanMoveRules.Decide(CanMovePriority, Name, p => IsFaking(p) ? CanMoveDecision.Deny : CanMoveDecision.NoOpinion);
            // Marking the interaction handled stops the game's own interaction from running while
            // the player lies down.
            InteractRules.Before(InteractPriority, Name, ctx => { if (IsFaking(ctx.Player)) ctx.Handled = true; });
            ActionRequests.Register(ToggleAction, (player, _, __) => ToggleServer(player));
            // A round start also resets cooldowns, so every player can fake again at once in the
            // new round.
            GameStateRules.AfterEnter(GameState.EGameState.ROUND_START, StatePriority, Name, _ => ClearOnHost(true));
            GameStateRules.AfterEnter(GameState.EGameState.MEETING_START, StatePriority, Name, _ => ClearOnHost(false));
            // Skips primary and secondary actions while faking, so a lying player cannot aim or
            // use abilities.
            On.PlayerController.ActionInput += (orig, self, isPrimary) => { if (!IsFaking(self)) orig(self, isPrimary); };
            On.PlayerController.Update += (orig, self) =>
            {
                orig(self);
                // Runs after the original Update so the dead pose is applied on top of whatever
                // the game just set.
                if (self != null && self.Object != null && self.Object.IsValid) SyncAnimation(self);
            };
            Logger.LogInfo(Name + " " + Version + " chargé.");
        }

        /// <summary>Recalcule l'état visuel du joueur sans modifier sa position synchronisée.</summary>
        private static void SyncAnimation(PlayerController player)
        {
            int i = player.Index;
            if (i < 0 || i >= Shown.Length) return;
            bool faking = IsFaking(player);
            if (faking == Shown[i]) return;
            Shown[i] = faking;
            // Keeps the pose down for a player who is really dead, so getting up from a fake
            // cannot hide a real death.
            player.UpdateAnimation(PlayerController.Dead, faking || player.IsDead);
        }

        private static void ClearOnHost(bool resetCooldowns)
        {
            FakeDeathState state = State;
            // Only the state authority may write the networked timers, and other clients just see
            // the result.
            if (state == null || !state.Object.HasStateAuthority) return;
            FakeDeathState.Cooldown = CooldownSeconds;
            state.Clear(resetCooldowns);
        }

        private void Update()
        {
            PlayerController p = PlayerController.Local;
            // The action and its HUD exist only for the local, living player during an active
            // round.
            if (!Enabled || p == null || p.Object == null || !p.Object.IsValid || p.IsDead ||
                GameManager.LocalGameState != GameState.EGameState.ROUND) return;
            bool faking = IsFaking(p);
            if (Input.GetKeyDown(_key.Value) && !CursorControl.AnyPanelOpen)
            {
                // While faking, a press always asks to get up. Otherwise the same checks as the
                // host run here, to avoid sending requests the host would reject. The host still
                // checks them again.
                if (faking || (p.Item == null && p.IsCanMove() && Recharge(p) <= 0f))
                    ActionRequests.Request(ToggleAction, p, 0, default(Vector3));
            }
            if (faking)
            {
                float rest = Remaining(p);
                // The bar empties over the fake: with 6 s left of 12 it shows 0.5.
                AbilityHud.Show("†", Translations.Get("FAKE_DEATH_TITLE"),
                    string.Format(Translations.Get("FAKE_DEATH_ACTIVE"), _key.Value, Mathf.CeilToInt(rest)),
                    new Color(0.7f, 0.72f, 0.78f), rest / MaxSeconds, null, AbilityHud.Placement.StaminaRight);
            }
            else if (Recharge(p) > 0f)
            {
                float rest = Recharge(p);
                // The bar fills as the cooldown runs out: 15 s left of 60 shows 0.75. A zero
                // cooldown shows a full bar and avoids a division by zero.
                AbilityHud.Show("†", Translations.Get("FAKE_DEATH_TITLE"),
                    string.Format(Translations.Get("FAKE_DEATH_READY"), Mathf.CeilToInt(rest)),
                    new Color(0.7f, 0.72f, 0.78f), CooldownSeconds > 0f ? 1f - rest / CooldownSeconds : 1f,
                    null, AbilityHud.Placement.StaminaRight);
            }
        }

        /// <summary>
        /// Seconds until the player may fake again, clamped to 0, and 0 when no state is available.
        /// </summary>
        private static float Recharge(PlayerController p)
        {
            FakeDeathState state = State;
            return state != null && state.Runner != null
                ? Mathf.Max(0f, state.ReadyAt(p.Index) - state.Runner.SimulationTime)
                : 0f;
        }

        private static float Remaining(PlayerController p)
        {
            FakeDeathState state = State;
            return state != null && state.Runner != null
                ? Mathf.Max(0f, state.Until(p.Index) - state.Runner.SimulationTime)
                : 0f;
        }

        /// <summary>
        /// Runs for a toggle request and does nothing unless this peer has state authority during a
        /// round.
        /// </summary>
        private static void ToggleServer(PlayerController player)
        {
            FakeDeathState state = State;
            if (!Enabled || state == null || !state.Object.HasStateAuthority || player == null || player.IsDead ||
                GameManager.LocalGameState != GameState.EGameState.ROUND) return;
            float now = state.Runner.SimulationTime;
            // Getting up is checked first, because while faking CanMoveRules denies movement and
            // the IsCanMove check below would otherwise block it. Getting up early starts the
            // cooldown from now.
            if (state.Until(player.Index) > now)
            {
                state.SetUntil(player.Index, 0f);
                state.SetReadyAt(player.Index, now + CooldownSeconds);
                return;
            }
            // Climbing is only checked here on the host.
            if (player.Item != null || player.IsClimbing || !player.IsCanMove() || state.ReadyAt(player.Index) > now) return;
            state.SetUntil(player.Index, now + MaxSeconds);
            // The ready time counts from the natural end of the fake. Now 100 with 12 s and 60 s
            // gives an end time of 112 and a ready time of 172. Getting up at 105 lowers the ready
            // time to 165.
            state.SetReadyAt(player.Index, now + MaxSeconds + CooldownSeconds);
            Achievements.ReportTo(player, "inc", "fake_deaths", 1L);
            GameManager.Rpc_BroadcastFollowSound(player.Runner, "PUNCH", player.transform.position, 12f, 0.3f);
            Log.Info("[FakeDeath] " + player.PlayerData.Username + " fait le mort.");
        }
    }

    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "LycansMod.FakeDeath";
        public const string PLUGIN_NAME = "LycansMod.FakeDeath";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
