/*
 * Opens this popup through BasePopup's Open; it takes no content.
 */
using Dordevel.UI;

public class NotAwaibleWindow : BasePopup
{
    public static new void Show()
    {
        Open<NotAwaibleWindow>();
    }
}
