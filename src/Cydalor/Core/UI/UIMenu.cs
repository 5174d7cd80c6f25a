using System;

namespace Cydalor.Core.UI {
    /// <summary>
    /// A menu shown and hidden by UIManager. Its hooks OnMenuShow, PostMenuShow and OnMenuHide are
    /// called by name, so subclasses may declare them private.
    /// </summary>
    public class UIMenu: UITransition {
        public string initialState;

        public event Action OnClosed;

        public bool isVisible { get; internal set; }

        public string CurrentState {
            get { return currentState ?? initialState; }
        }

        // Set by UIManager: the data given to ShowMenu, and the bookkeeping of a running show/hide.
        internal object data;
        internal int transitionId;
        internal bool inTransition;

        string currentState;

        public UIMenu() {
            // As Unity's serializer leaves it: never null.
            StateList = new UIStateList();
        }

        public bool IsVisible() {
            return isVisible;
        }

        public void EnterState(string state) {
            currentState = state;
            Play(state);
        }

        internal bool HasState(string state) {
            return StateList.GetStates(state) != null;
        }

        internal void RaiseClosed() {
            if(OnClosed != null) OnClosed();
        }
    }
}
