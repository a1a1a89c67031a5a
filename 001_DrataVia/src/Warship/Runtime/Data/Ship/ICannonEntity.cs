namespace Warship.Runtime.Data.Ship
{
    /// <summary>
    /// A ship's guns: the main and the support battery.
    /// </summary>
    public interface ICannonEntity
    {
    }
}
