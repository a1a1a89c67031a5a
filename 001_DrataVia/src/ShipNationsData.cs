/*
 * Static lookup tables that link each nation to its shipyard button and to its flag, along with
 * the nation enum that keys them.
 */
using System.Collections.Generic;
using DrataVia;

public static class ShipNationsData
{
    #region Public static members
    /// <summary>
    /// Holds all ten real countries but not NoCountry, so looking up NoCountry with the indexer
    /// throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<OriginCountry, UIEnums> CountryToButton = new Dictionary<OriginCountry, UIEnums>
    {
        {OriginCountry.Britain, UIEnums.UIShipYard_Britain},
        {OriginCountry.France, UIEnums.UIShipYard_France},
        {OriginCountry.Russia, UIEnums.UIShipYard_Russia},
        {OriginCountry.Netherlands, UIEnums.UIShipYard_Netherlands},
        {OriginCountry.Sweden, UIEnums.UIShipYard_Sweden},
        {OriginCountry.Spain, UIEnums.UIShipYard_Spain},
        {OriginCountry.Usa, UIEnums.UIShipYard_Usa},
        {OriginCountry.Undead, UIEnums.UIShipYard_Undead},
        {OriginCountry.Pirate, UIEnums.UIShipYard_Pirate},
        {OriginCountry.Asia, UIEnums.UIShipYard_Asia}
    };

    /// <summary>
    /// The order follows the OriginCountry values 0 to 9, so position (int)country gives that
    /// country's flag; for example, Russia = 2 gives StAndrews. NoCountry (-1) has no position.
    /// </summary>
    public static readonly List<FlagType> FlagsAccordance = new List<FlagType>
    {
        FlagType.UK,
        FlagType.France,
        FlagType.StAndrews,
        FlagType.Netherlands,
        FlagType.Sweden,
        FlagType.Spain,
        FlagType.USA,
        FlagType.Pirate,
        FlagType.Undead,
        FlagType.Asia
    };

    public enum OriginCountry
    {
        /// <summary>
        /// The sentinel for no nation lies outside both tables.
        /// </summary>
        NoCountry=-1,
        Britain = 0,
        France = 1,
        Russia = 2,
        Netherlands = 3,
        Sweden = 4,
        Spain = 5,
        Usa = 6,
        Pirate = 7,
        Undead = 8,
        Asia = 9,
    };

    #endregion
}
