/*
 * Shared enums for the mods. Their values are set explicitly, so each value keeps its number even
 * if members are reordered.
 */
namespace LycansMods.Shared
{
    /// <summary>
    /// FakeDeath answers Deny while a player fakes and NoOpinion otherwise, leaving the decision to
    /// other rules.
    /// </summary>
    public enum CanMoveDecision
    {
        NoOpinion = 0,
        Allow = 1,
        Deny = 2,
    }

    public enum ExtendedRole
    {
        Villager = 0,
        Alchemist = 1,
        Hunter = 2,
        Wolf = 3,
        Porcupines = 4,
        Knight = 5,
        Alpha = 6,
        Snake = 7,
        LittleGirl = 8,
        Rat = 9,
        None = 10,
        Maire = 11,
        BigWolf = 12,
        Chef = 13,
        Judge = 14,
        Hermit = 15,
        Saboteur = 16,
        Carpenter = 17,
        Merchant = 18,
        Necromancer = 19,
        Beast = 20,
    }

    public enum HookPhase
    {
        Before = 0,
        After = 1,
    }

    public enum ModConfigFieldType
    {
        Bool = 0,
        Int = 1,
        Float = 2,
        Choice = 3,
    }

    public enum ProposalStatus
    {
        Empty = 0,
        PendingHost = 1,
        Voting = 2,
        Accepted = 3,
        Rejected = 4,
    }

    public enum VictoryDecision
    {
        NoOpinion = 0,
        Continue = 1,
        Village = 2,
        Wolves = 3,
    }
}
