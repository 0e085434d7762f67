/*
 * A screen adding nothing to what AbstractScreen gives.
 */
using Dordevel.UI;

public class ShopWindow : AbstractScreen
{
}
