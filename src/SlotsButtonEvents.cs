/// <summary>
/// Slot button callback types; the second carries an equip flag.
/// </summary>
public delegate void SlotsButtonEvent(string itemName, int categorie, int index, SlotsButton slot);
public delegate void SlotsButtonExtendedEvent(string itemName, bool isEquip);
