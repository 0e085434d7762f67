using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// A bar shown beside the screens; showing it leaves the current screen as it is.
    /// </summary>
    public abstract class AbstractPanel : MonoBehaviour, IScreen
    {
        public void Init()
        {
        }

        public virtual void Show(object[] args = null)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
