/// <summary>
/// The wheel of fortune popup; RootUI only initialises it (PopupBase.Initialize).
/// </summary>
public class WheelOfFortune : PopupBase
{
}
