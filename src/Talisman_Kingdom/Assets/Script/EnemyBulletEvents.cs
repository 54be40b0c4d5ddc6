/// <summary>
/// Signature of a handler that takes no arguments and returns nothing.
/// </summary>
public delegate void EnemyBulletEvents();
