using Dordevel.UI;

public class PlayerNameWindow : AbstractScreen
{
}
