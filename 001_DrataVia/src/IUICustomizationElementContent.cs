/// <summary>
/// What a customization list shows of a sail skin or a flag: its price and whether it is owned, set and chosen.
/// </summary>
public interface IUICustomizationElementContent
{
    bool IsChosen { get; set; }
    bool IsSet { get; set; }
    bool IsBought { get; set; }
    int Price { get; set; }
    int BdIndex { get; set; }
}
