/*
 * Lays out tk2dUILayout pages in a row and slides them so that a fractional scroll position sits
 * at the area's centre. ScrollToItem, called directly or by Update when a mouse or touch swipe
 * ends, first deselects the old page. It then runs one coroutine that moves scrollPosition to the
 * target and re-places every page through SetScrollPosition and PlaceItem. Events go to this
 * area's dispatcher, which is created on demand in the GameObjectDataRegistry, and also to the
 * page's own dispatcher, but only if one is already registered.
 */
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core.Event;
using UnityEngine;

namespace Cydalor.Core.UI {
    /// <summary>
    /// Pages laid out side by side, the selected one at the area's centre. A horizontal swipe
    /// selects the next or previous page. Selection is announced on the area's dispatcher and on
    /// the page GameObject's own dispatcher.
    /// </summary>
    public class PagedScrollArea: CoreBehaviour {
        /// <summary>
        /// Distance in world units between neighbouring page centres; PlaceItem multiplies a page's
        /// offset from scrollPosition by it.
        /// </summary>
        public float pageWidth = 10f;

        public List<tk2dUILayout> Items = new List<tk2dUILayout>();

        /// <summary>
        /// Stays -1 until the first ScrollToItem, so no deselect event is sent then; a swipe from
        /// -1 can only reach index 0.
        /// </summary>
        int selectedIndex = -1;
        /// <summary>
        /// Fractional page index at the centre: with pageWidth 10 and scrollPosition 1, page 3 sits
        /// 20 units right of the area.
        /// </summary>
        float scrollPosition;
        Coroutine scrolling;
        bool dragging;
        Vector3 dragStart;

        // Usable before Awake, which then finds this dispatcher in the registry.
        public new EventDispatcher GetEventDispatcher() {
            return GetDispatcher(gameObject, true);
        }

        public void AddItem(tk2dUILayout item) {
            Items.Add(item);
            item.transform.parent = transform;
            PlaceItem(Items.Count - 1);
        }

        public void ScrollToItem(int index, float duration) {
            if(selectedIndex >= 0) {
                tk2dUILayout old = Items[selectedIndex];
                Dispatch(new ScrollPageDeselectedItemEvent() { item = old }, old);
            }
            selectedIndex = index;

            // Stopping the running scroll also drops its selected event, so only the last target
            // is announced.
            if(scrolling != null) StopCoroutine(scrolling);
            scrolling = StartCoroutine(_ScrollTo(index, duration));
        }

        IEnumerator _ScrollTo(int index, float duration) {
            float from = scrollPosition;
            for(float t = 0; t < duration; t += Time.deltaTime) {
                // Linear from the start position: going from 0 to index 2, halfway through the
                // duration gives 1. A zero duration skips the loop.
                SetScrollPosition(from + (index - from) * (t / duration));
                yield return null;
            }
            SetScrollPosition(index);

            tk2dUILayout item = Items[index];
            Dispatch(new ScrollPageSelectedItemEvent() { item = item }, item);
        }

        protected override void Update() {
            if(Input.GetMouseButtonDown(0)) {
                dragging = true;
                dragStart = Input.mousePosition;
            } else if(dragging && !Input.GetMouseButton(0)) {
                dragging = false;
                float dx = Input.mousePosition.x - dragStart.x;
                // A swipe counts only past a tenth of the screen width; leftward (dx < 0) goes to
                // the next page.
                if(Mathf.Abs(dx) > Screen.width * 0.1f) {
                    int index = selectedIndex + (dx < 0 ? 1 : -1);
                    if(index >= 0 && index < Items.Count) ScrollToItem(index, 0.3f);
                }
            }
        }

        void SetScrollPosition(float position) {
            scrollPosition = position;
            for(int i = 0; i < Items.Count; i++) {
                PlaceItem(i);
            }
        }

        void PlaceItem(int i) {
            Items[i].transform.position = transform.position + Vector3.right * ((i - scrollPosition) * pageWidth);
        }

        void Dispatch<T>(T evt, tk2dUILayout item) {
            GetEventDispatcher().DispatchEvent(evt);
            EventDispatcher itemDispatcher = GetDispatcher(item.gameObject, false);
            if(itemDispatcher != null) itemDispatcher.DispatchEvent(evt);
        }

        static EventDispatcher GetDispatcher(GameObject obj, bool create) {
            var registry = Singleton<GameObjectDataRegistry>.Instance;
            int id = obj.GetInstanceID();
            var dispatcher = registry.GetGameObjectData<EventDispatcher>(id, "EventDispatcher");
            if(dispatcher == null && create) {
                dispatcher = new EventDispatcher();
                registry.SetGameObjectData<EventDispatcher>(id, "EventDispatcher", dispatcher);
            }
            return dispatcher;
        }
    }
}
