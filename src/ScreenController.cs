using System.Collections.Generic;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// Opens screens by type: the one in the scene, else a copy of Resources/Prefab/UI/&lt;type&gt;. The
    /// screen open in the scene is current until another is shown; Back returns along the way taken.
    /// </summary>
    public static class ScreenController
    {
        public static Event<IScreen> CurrentScreenChanged = new Event<IScreen>();

        private static readonly Stack<IScreen> _history = new Stack<IScreen>();
        private static readonly HashSet<IScreen> _initialized = new HashSet<IScreen>();
        private static IScreen _current;

        public static T Find<T>() where T : Component
        {
            T found = Object.FindObjectOfType<T>(true);
            if (found == null)
                found = Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/" + typeof(T).Name)).GetComponent<T>();
            return found;
        }

        public static void Show<T>() where T : Component, IScreen
        {
            T screen = Find<T>();
            if (_initialized.Add(screen))
                screen.Init();
            screen.Show();
        }

        /// <summary>
        /// A screen being shown takes the current one's place: that one is kept for Back and hidden.
        /// </summary>
        public static void TakePlace(IScreen screen)
        {
            IScreen current = GetCurrentScreen();
            if (ReferenceEquals(current, screen))
                return;
            if (current != null)
            {
                _history.Push(current);
                ((Component)current).gameObject.SetActive(false);
            }
            _current = screen;
            CurrentScreenChanged.Invoke(screen);
        }

        public static void GoBack()
        {
            while (_history.Count > 0)
            {
                IScreen previous = _history.Pop();
                if ((Component)previous == null)
                    continue;
                ((Component)GetCurrentScreen()).gameObject.SetActive(false);
                Open(previous);
                return;
            }
        }

        public static IScreen GetCurrentScreen()
        {
            if ((Component)_current == null)
                _current = Object.FindObjectOfType<AbstractScreen>();
            return _current;
        }

        private static void Open(IScreen screen)
        {
            _current = screen;
            screen.Show();
            CurrentScreenChanged.Invoke(screen);
        }
    }
}
