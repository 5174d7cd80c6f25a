using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydalor.Core.UI {
    [Serializable]
    public class UIStateList: ReorderableList<UIState> {
        public UIStateList() {
            // As Unity's serializer leaves it: an empty list, never null.
            Items = new List<UIState>();
        }

        /// <summary>
        /// All states with that name, or null when there is none.
        /// </summary>
        public UIState[] GetStates(string stateName) {
            UIState[] states = Items.Where(s => s.name == stateName).ToArray();
            return states.Length > 0 ? states : null;
        }
    }
}
