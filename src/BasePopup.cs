using System;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// A window over the screens; OnShow runs once it is shown and OnHide once it is hidden.
    /// </summary>
    public class BasePopup : MonoBehaviour
    {
        public Action OnShow;
        public Action OnHide;

        public virtual void Show()
        {
            gameObject.SetActive(true);
            OnShow?.Invoke();
        }

        public void Hide(Action onHidden)
        {
            gameObject.SetActive(false);
            OnHide?.Invoke();
            onHidden?.Invoke();
        }

        protected static T Open<T>() where T : BasePopup
        {
            T popup = ScreenController.Find<T>();
            popup.Show();
            return popup;
        }
    }
}
