/*
 * Lets several mods share hooks on three game methods through rule lists kept highest priority
 * first. Each rules class hooks its method once, in its static constructor, so the hook is in
 * place from the first registration. State rules all run after the game's SetState. Move rules are
 * asked in order, and the first answer other than NoOpinion decides; otherwise the game's own
 * answer stands. Interact rules run in order until one sets Handled, which also skips the game's
 * Interact.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LycansMods.Shared
{
    /// <summary>Règles des mods, la plus haute priorité d'abord.</summary>
    internal sealed class RuleList<T> : List<T>
    {
        private readonly List<int> _priorities = new List<int>();

        public void Add(int priority, T rule)
        {
            // Inserts before the first lower priority, so equal priorities keep registration
            // order: with [100, 1], adding 50 gives [100, 50, 1], and another 100 goes after the
            // first 100.
            int i = _priorities.FindIndex(p => p < priority);
            if (i < 0) i = Count;
            _priorities.Insert(i, priority);
            Insert(i, rule);
        }
    }

    public static class GameStateRules
    {
        private static readonly RuleList<Action<GameManager, GameState.EGameState>> Rules = new RuleList<Action<GameManager, GameState.EGameState>>();

        static GameStateRules()
        {
            On.GameManager.SetState += (orig, self, state) =>
            {
                orig(self, state);
                Rules.ForEach(rule => rule(self, state));
            };
        }

        public static void AfterEnter(GameState.EGameState state, int priority, string name, Action<GameManager> callback)
        {
            Rules.Add(priority, (manager, entered) => { if (entered == state) callback(manager); });
        }
    }

    public static class CanMoveRules
    {
        private static readonly RuleList<Func<PlayerController, CanMoveDecision>> Rules = new RuleList<Func<PlayerController, CanMoveDecision>>();

        static CanMoveRules()
        {
            On.PlayerController.IsCanMove += (orig, self) =>
            {
                // Select is lazy, so rules after the deciding one are never called.
                CanMoveDecision decision = Rules.Select(rule => rule(self)).FirstOrDefault(d => d != CanMoveDecision.NoOpinion);
                return decision == CanMoveDecision.NoOpinion ? orig(self) : decision == CanMoveDecision.Allow;
            };
        }

        public static void Decide(int priority, string name, Func<PlayerController, CanMoveDecision> rule) { Rules.Add(priority, rule); }
    }

    public sealed class InteractContext
    {
        public PlayerController Player;
        public bool Handled;
    }

    public static class InteractRules
    {
        private static readonly RuleList<Action<InteractContext>> Rules = new RuleList<Action<InteractContext>>();

        static InteractRules()
        {
            On.PlayerController.Interact += (orig, self) =>
            {
                InteractContext ctx = new InteractContext { Player = self };
                // TakeWhile checks Handled before each rule, so a rule that sets it stops the
                // rest.
                foreach (Action<InteractContext> rule in Rules.TakeWhile(_ => !ctx.Handled)) rule(ctx);
                if (!ctx.Handled) orig(self);
            };
        }

        public static void Before(int priority, string name, Action<InteractContext> rule) { Rules.Add(priority, rule); }
    }
}
