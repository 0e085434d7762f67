/*
 * A screen's contract: set up once, then shown with optional arguments, and hidden.
 */
namespace Dordevel.UI
{
    public interface IScreen
    {
        void Init();
        void Show(object[] args = null);
        void Hide();
    }
}
