/*
 * Maps effect and skin name strings to enum values and holds the item data that sail and flag
 * customization views display. Each mapper returns a sentinel value (MAX_VALUE or MaxSkin) for any
 * string it does not know, so an unknown string yields the sentinel, not an exception.
 * SkinDataComparer orders items by Price. Sail items carry a list of effects, flag items a single
 * one.
 */
using System;
using System.Collections.Generic;
using DrataVia;
using UnityEngine;
using Object = System.Object;

public static class SkinsUIMapper
{
    public enum SailsEffectsMap
    {
        Range = 0,
        Reload,
        Damage,
        Health,
        Durability,
        MaxSpeed,
        TurnTime,
        /// <summary>
        /// Not a kind: it equals the count of the kinds above it (7) and is returned for unknown
        /// effect strings.
        /// </summary>
        MAX_VALUE
    }

    public const string DEFAULT_SKIN_NAME = "Default";
    public const string CONQUISTADOR_SKIN_NAME = "Conquistador";
    public const string DEMOCRACY_SKIN_NAME = "Democracy";
    public const string DEMON_SKIN_NAME = "Demon";
    public const string DRAGON_SKIN_NAME = "Dragon";
    public const string LILY_SKIN_NAME = "Lily";
    public const string NEPTUNE_SKIN_NAME = "Neptune";
    public const string OCTOPUS_SKIN_NAME = "Octopus";
    public const string PHOENIX_SKIN_NAME = "Phoenix";
    public const string PIRATE_SKIN_NAME = "Pirate";
    public const string ROYAL_SKIN_NAME = "Royal";
    public const string SPADES_SKIN_NAME = "Spades";
    public const string TEMPLAR_SKIN_NAME = "Templar";

    public enum FlagsEffectsMap
    {
        Exp = 0,
        Money,
        /// <summary>
        /// Sentinel equal to the number of flag kinds (2), returned for unknown strings.
        /// </summary>
        MAX_VALUE
    }

    /// <summary>
    /// Ascending by Price, usable as a Comparison for List.Sort; equal prices give 0, so their
    /// order after the unstable sort is not fixed.
    /// </summary>
    public static int SkinDataComparer(IUICustomizationElementContent a, IUICustomizationElementContent b)
    {
        if (a.Price > b.Price)
        {
            return 1;
        }

        if (a.Price < b.Price)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "range" maps to Range, but "Range" falls through to
    /// MAX_VALUE.
    /// </summary>
    public static SailsEffectsMap GetSailsEffectKindId(string effectKind)
    {
        switch (effectKind)
        {
            case "range":
                return SailsEffectsMap.Range;
            case "reload":
                return SailsEffectsMap.Reload;
            case "damage":
                return SailsEffectsMap.Damage;
            case "health":
                return SailsEffectsMap.Health;
            // The sail health string maps to Durability, not Health.
            case "sailhealth":
                return SailsEffectsMap.Durability;
            case "maxspeed":
                return SailsEffectsMap.MaxSpeed;
            case "turntime":
                return SailsEffectsMap.TurnTime;
        }

        return SailsEffectsMap.MAX_VALUE;
    }

    /// <summary>
    /// Maps a skin name through the constants above, for example "Pirate" to SailsSkinType.Pirate;
    /// any other name, including a lower-case one, gives MaxSkin.
    /// </summary>
    public static DrataVia.SailsSkinType GetSailsEffectNameId(string effectName)
    {
        switch (effectName)
        {
            case DEFAULT_SKIN_NAME:
                return DrataVia.SailsSkinType.Default;
            case CONQUISTADOR_SKIN_NAME:
                return DrataVia.SailsSkinType.Conquistador;
            case DEMOCRACY_SKIN_NAME:
                return DrataVia.SailsSkinType.Democracy;
            case DEMON_SKIN_NAME:
                return DrataVia.SailsSkinType.Demon;
            case DRAGON_SKIN_NAME:
                return DrataVia.SailsSkinType.Dragon;
            case LILY_SKIN_NAME:
                return DrataVia.SailsSkinType.Lily;
            case NEPTUNE_SKIN_NAME:
                return DrataVia.SailsSkinType.Neptune;
            case OCTOPUS_SKIN_NAME:
                return DrataVia.SailsSkinType.Octopus;
            case PHOENIX_SKIN_NAME:
                return DrataVia.SailsSkinType.Phoenix;
            case PIRATE_SKIN_NAME:
                return DrataVia.SailsSkinType.Pirate;
            case ROYAL_SKIN_NAME:
                return DrataVia.SailsSkinType.Royal;
            case SPADES_SKIN_NAME:
                return DrataVia.SailsSkinType.Spades;
            case TEMPLAR_SKIN_NAME:
                return DrataVia.SailsSkinType.Templar;
        }

        return DrataVia.SailsSkinType.MaxSkin;
    }

    /// <summary>
    /// Accepts only "experience" and "money"; anything else yields MAX_VALUE.
    /// </summary>
    public static FlagsEffectsMap GetFlagEffectKindId(string effectKind)
    {
        switch (effectKind)
        {
            case "experience":
                return FlagsEffectsMap.Exp;
            case "money":
                return FlagsEffectsMap.Money;
        }

        return FlagsEffectsMap.MAX_VALUE;
    }
}

/// <summary>
/// Customization item for sails; Name is already the skin enum, and Effects may hold several
/// entries.
/// </summary>
public class SailsItemData : IUICustomizationElementContent
{
    public DrataVia.SailsSkinType Name;

    public List<SailsEffectSimpleData> Effects;

    public int SortKey { get; set; }

    public bool IsChosen { get; set; }

    public bool IsSet { get; set; }

    public bool IsBought { get; set; }

    public bool IsRealMoneyItem { get; set; }

    public int Price { get; set; }

    public int BdIndex { get; set; }

    public int EffectIndex { get; set; }
}

/// <summary>
/// One effect entry of a sail: which stat it targets and its amount.
/// </summary>
public class SailsEffectSimpleData
{
    public SkinsUIMapper.SailsEffectsMap Kind;
    public float Value;
}

/// <summary>
/// Customization item for flags; unlike sails, Name stays a string and there is a single Effect.
/// </summary>
public class FlagItemData : IUICustomizationElementContent
{
    public string Name;
    public FlagsEffectSimpleData Effect;

    public int SortKey { get; set; }

    public bool IsChosen { get; set; }

    public bool IsSet { get; set; }

    public bool IsBought { get; set; }

    public bool IsRealMoneyItem { get; set; }

    public int Price { get; set; }

    public int BdIndex { get; set; }

    public int EffectIndex { get; set; }
}

public class FlagsEffectSimpleData
{
    public SkinsUIMapper.FlagsEffectsMap Kind;
    public float Value;
}
