using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// A screen takes the place of the current one; hiding the current screen goes back.
    /// </summary>
    public abstract class AbstractScreen : MonoBehaviour, IScreen
    {
        public virtual void Init()
        {
        }

        public virtual void Show(object[] args = null)
        {
            ScreenController.TakePlace(this);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (ReferenceEquals(ScreenController.GetCurrentScreen(), this))
                ScreenController.GoBack();
            else
                gameObject.SetActive(false);
        }
    }
}
