/*
 * A screen with no behaviour of its own beyond AbstractScreen.
 */
using Dordevel.UI;

public class PlayerInfoWindow : AbstractScreen
{
}
