/// <summary>
/// Signature of a handler that is passed the Weapon concerned.
/// </summary>
public delegate void WeaponEvents(Weapon weapon);
