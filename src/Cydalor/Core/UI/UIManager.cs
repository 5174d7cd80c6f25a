using System;
using System.Collections;
using System.Reflection;

namespace Cydalor.Core.UI {
    /// <summary>
    /// Shows and hides its child menus. A shown menu is active and visible at once, called back after "Show";
    /// a hide plays "Hide" (or "Show" reversed), deactivates, raises OnClosed, then calls back.
    /// </summary>
    public class UIManager: CoreBehaviour {
        // Its own Main: SingletonBehaviour's stays null for good once a scene holding it has unloaded.
        public static UIManager Main { get; private set; }

        protected override void Awake() {
            base.Awake();
            Main = this;
        }

        public T GetMenu<T>() where T: UIMenu {
            foreach(var menu in GetComponentsInChildren<UIMenu>(true)) {
                T found = menu as T;
                if(found != null) return found;
            }
            return null;
        }

        public void ShowMenu<T>() where T: UIMenu {
            ShowMenu<T>(null, null);
        }
        public void ShowMenu<T>(Action onShown) where T: UIMenu {
            ShowMenu<T>(onShown, null);
        }
        public void ShowMenu<T>(Action onShown, object data) where T: UIMenu {
            T menu = GetMenu<T>();
            int id = BeginTransition(menu);
            menu.data = data;
            menu.isVisible = true;
            menu.gameObject.SetActive(true);
            SendHook(menu, "OnMenuShow");
            StartCoroutine(_ShowMenu(menu, id, onShown));
        }

        public void HideMenu<T>() where T: UIMenu {
            HideMenu<T>(null);
        }
        public void HideMenu<T>(Action onHidden) where T: UIMenu {
            T menu = GetMenu<T>();
            // Already hidden (or hiding): nothing to do.
            if(!menu.isVisible) return;
            int id = BeginTransition(menu);
            menu.isVisible = false;
            SendHook(menu, "OnMenuHide");
            StartCoroutine(_HideMenu(menu, id, onHidden));
        }

        // As Unity's SendMessage with DontRequireReceiver: only a menu declaring the hook gets it.
        static void SendHook(UIMenu menu, string hook) {
            if(menu.GetType().GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) {
                menu.gameObject.SendMessage(hook);
            }
        }

        int BeginTransition(UIMenu menu) {
            if(menu.inTransition) menu.StopAll();
            menu.inTransition = true;
            return ++menu.transitionId;
        }

        IEnumerator _ShowMenu(UIMenu menu, int id, Action onShown) {
            // Stepped here rather than started, so a menu without states finishes at once.
            IEnumerator play = menu.PlayCoroutine("Show");
            while(play.MoveNext()) yield return play.Current;
            if(menu.transitionId != id) yield break;
            menu.inTransition = false;

            SendHook(menu, "PostMenuShow");
            if(onShown != null) onShown();
        }

        IEnumerator _HideMenu(UIMenu menu, int id, Action onHidden) {
            IEnumerator play = menu.HasState("Hide") ? menu.PlayCoroutine("Hide") : menu.PlayReverseCoroutine("Show");
            while(play.MoveNext()) yield return play.Current;
            if(menu.transitionId != id) yield break;
            menu.inTransition = false;

            menu.gameObject.SetActive(false);
            menu.RaiseClosed();
            if(onHidden != null) onHidden();
        }
    }
}
