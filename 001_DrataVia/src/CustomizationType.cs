/// <summary>
/// What the customization screen shows: the ship's sails or its flags.
/// </summary>
public enum CustomizationType
{
    Sails,
    Flag
}
