/// <summary>
/// Two event signatures: one passes a ContinueUI, the other an optional item name, quantity and
/// success flag.
/// </summary>
public delegate void ContinueUIEvent(ContinueUI continueUI);
public delegate void ContinueUIEvents(string itemName = null, int quantity = 0, bool success = false);
