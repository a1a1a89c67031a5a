namespace DrataVia {
    /// <summary>
    /// Weapon states. Unknown is the default value, 0.
    /// </summary>
    public enum WeaponState {
        Unknown, Prepare, Ready, Shooting, Loading, NoSector
    }
}
