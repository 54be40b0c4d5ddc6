/// <summary>
/// Delegate type for handlers that take one string argument, from.
/// </summary>
public delegate void ShopInfoPanelEvent(string from);
