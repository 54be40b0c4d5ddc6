/// <summary>
/// Signature of a handler that is passed a number of coins.
/// </summary>
public delegate void CoinPouchEvent(int coins);
