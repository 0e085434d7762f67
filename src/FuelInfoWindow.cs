using Dordevel.UI;

/// <summary>
/// Has no members; all its behaviour comes from AbstractScreen.
/// </summary>
public class FuelInfoWindow : AbstractScreen
{
}
