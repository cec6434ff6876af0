/*
 * Makes a horizontal ScrollRect that treats each registered child of its content as a full-width
 * page and always comes to rest on a whole page. Pages are registered with BindAllPagesInContent
 * or AddPage. Reinitialize then lays them out side by side, sizes the content to fit, rebuilds
 * one toggle dot per page and shows only the arrow buttons that apply. Arrow clicks, dot toggles
 * and drags that end far enough from the current page all go through SwitchToPage. SwitchToPage
 * clamps the index, updates the dots and arrows, tweens the content and tells listeners the new
 * index. Reinitialize must run before any switching, because it caches the page width that every
 * offset is computed from.
 */
using System.Collections.Generic;
using DG.Tweening;
using FensaTra;
using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    /// <summary>
    /// Marker component with no behaviour; it only requires a RectTransform on its object.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Page : MonoBehaviour
    {

    }
    public class PageScroller : ScrollRect
    {
        /// <summary>
        /// Receives the zero-based index of the page that is now current.
        /// </summary>
        public delegate void OnPageLoaded(int pageIndex);

        [Header("Page Button")]
        public GameObject pageNodePrefab;
        public Button pageLeftBtn;
        public Button pageRightBtn;
        public ToggleGroup pageNodeGroup;
        /// <summary>
        /// Horizontal spacing between neighbouring dots in the dot group's local units; the dots
        /// are centred around zero in the same way as the pages.
        /// </summary>
        public float pageNodeDistance = 45.2f;

        /// <summary>
        /// Multicast listeners, called with the current index after Reinitialize and after every
        /// page change; null while none are registered.
        /// </summary>
        private OnPageLoaded _callback;
        private RectTransform _content;
        /// <summary>
        /// Reinitialize stores the default index as given, while SwitchToPage clamps it to the
        /// range of registered pages.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Size of the scroller's own rect, cached by Reinitialize; its x is the width of one page
        /// and the step between page offsets.
        /// </summary>
        private Vector2 _pageSize;

        /// <summary>
        /// Only horizontal scrolling is allowed, and inertia is off, so the content stops where the
        /// drag ends and OnEndDrag alone decides the final page.
        /// </summary>
        protected PageScroller()
        {
            horizontal = true;
            vertical = false;
            inertia = false;
        }

        /// <summary>
        /// Registered pages; list order, not sibling order, decides a page's index and its layout
        /// position.
        /// </summary>
        private List<RectTransform> _pages = new List<RectTransform>();

        /// <summary>
        /// Distance in content units that a drag must exceed when it ends to flip a page; shorter
        /// drags spring back.
        /// </summary>
        private readonly float pageFlipOffset = 100.0f;

        public int CurrentIndex => _currentIndex;
        public Vector2 PageSize => _pageSize;

        /// <summary>
        /// Caches the content and wires the arrow buttons; buttons left unassigned are skipped.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _content = this.content;

            if (pageLeftBtn)
                pageLeftBtn.onClick.AddListener(OnLeftButtonClick);
            if (pageRightBtn)
                pageRightBtn.onClick.AddListener(OnRightButtonClick);
        }

        private void OnLeftButtonClick()
        {
            this.SwitchToPage(_currentIndex - 1);
        }
        private void OnRightButtonClick()
        {
            this.SwitchToPage(_currentIndex + 1);
        }
        /// <summary>
        /// Called when a dot turns on. The dot that SwitchToPage itself turns on arrives with the
        /// already-updated index and stops here.
        /// </summary>
        private void OnPageNodeValueChanged(int index)
        {
            if (index == _currentIndex) return;
            this.SwitchToPage(index);
        }

        /// <summary>
        /// Replaces the page list with every current child of the content, in sibling order;
        /// nothing is laid out until Reinitialize.
        /// </summary>
        public void BindAllPagesInContent()
        {
            _pages.Clear();
            var childCount = _content.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                this.AddPage(_content.GetChild(i) as RectTransform);
            }
        }

        /// <summary>
        /// Keeps only the first maxCount children: those are activated and registered, and the rest
        /// are deactivated. With 5 children and maxCount 3, children 0–2 become pages and 3–4 are
        /// hidden. A maxCount of zero or less hides them all.
        /// </summary>
        public void BindAllPagesInContent(int maxCount)
        {
            _pages.Clear();
            var childCount = _content.childCount;
            var count = Mathf.Min(maxCount, childCount);

            for (int i = 0; i < childCount; ++i)
            {
                if (i < count)
                {
                    _content.GetChild(i).gameObject.SetActive(true);
                    this.AddPage(_content.GetChild(i) as RectTransform);
                }
                else
                {
                    _content.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Lays out the registered pages and rebuilds the navigation; call it after binding or
        /// adding pages and whenever the scroller's size changes.
        /// </summary>
        public void Reinitialize(int defaultIndex)
        {
            _currentIndex = defaultIndex;

            // The page width comes from the scroller's own rect, so one page fills the viewport.
            _pageSize = this.GetComponent<RectTransform>().rect.size;

            var count = _pages.Count;
            // The content is as wide as all pages together: 3 pages of width 800 give 2400.
            _content.sizeDelta = new Vector2(count * _pageSize.x, _pageSize.y);

            // With the content anchored and pivoted at its bottom-left corner, anchoredPosition.x
            // is minus the scrolled distance, which OffsetXByIndex and OnEndDrag rely on.
            _content.anchorMax = new Vector2(0, 0);
            _content.anchorMin = new Vector2(0, 0);
            _content.pivot = new Vector2(0, 0);
            _content.anchoredPosition = new Vector2(0, 0);

            RectTransform pageTrans = null;
            // Pages are centred on the content's middle. With count 3 and width 800, half is 1, so
            // the pages sit at -800, 0 and 800, which puts their centres at 400, 1200 and 2000
            // from the content's left edge.
            float half = (count - 1) * 0.5f;
            for (var i = 0; i < count; i++)
            {
                pageTrans = _pages[i].GetComponent<RectTransform>();
                pageTrans.anchorMax = new Vector2(0.5f, 0.5f);
                pageTrans.anchorMin = new Vector2(0.5f, 0.5f);
                pageTrans.pivot = new Vector2(0.5f, 0.5f);
                pageTrans.anchoredPosition = new Vector2((i - half) * _pageSize.x, 0);
            }

            // The content jumps without a tween to the default page: index 2 at width 800 gives
            // -1600.
            var offset = -this.OffsetXByIndex(_currentIndex);
            this.LocateContentDirectly(offset);

            // Dots are rebuilt only when both the toggle group and the dot prefab are assigned.
            if (pageNodeGroup != null && pageNodePrefab != null)
            {
                var nodeGroupRect = pageNodeGroup.GetComponent<RectTransform>();
                int childCount = nodeGroupRect.childCount;
                // Existing children of the dot group that are not registered pages are destroyed.
                for (int i = childCount - 1; i >= 0; --i)
                {
                    pageTrans = nodeGroupRect.GetChild(i) as RectTransform;
                    if (!_pages.Contains(pageTrans))
                    {
                        // Taken out of the group at once, as the destroy waits for the frame's end.
                        pageTrans.SetParent(null);
                        GameObject.DestroyObject(pageTrans.gameObject);
                    }
                }


                // One dot per page, spaced and centred like the pages: 3 dots at 45.2 spacing sit
                // at -45.2, 0 and 45.2.
                for (var i = 0; i < count; i++)
                {
                    GameObject node = Object.Instantiate(pageNodePrefab);
                    pageTrans = node.GetComponent<RectTransform>();
                    pageTrans.SetParent(nodeGroupRect, false);
                    pageTrans.anchoredPosition = new Vector2((i - half) * pageNodeDistance, 0);

                    Toggle nodeToggle = node.GetComponent<Toggle>();
                    nodeToggle.group = pageNodeGroup;
                    nodeToggle.isOn = (i == defaultIndex);
                    // Copying i into a local gives each listener its own index rather than the
                    // single loop variable shared by every iteration.
                    int index = i;
                    // The listener acts only when its toggle turns on, ignoring the off event for
                    // the dot that was on before.
                    nodeToggle.onValueChanged.AddListener((bool a) =>
                    {
                        if (nodeToggle.isOn)
                            this.OnPageNodeValueChanged(index);
                    });
                }
            }

            // An arrow is shown only when there is a page on its side.
            if (pageLeftBtn)
                pageLeftBtn.gameObject.SetActive(_currentIndex > 0);
            if (pageRightBtn)
                pageRightBtn.gameObject.SetActive(_currentIndex < _pages.Count - 1);

            // Listeners are told the default page even though no switch took place.
            this.CallPageLoaded();
        }

        public int PageCount()
        {
            return _pages.Count;
        }

        /// <summary>
        /// Returns null for an index outside the registered pages.
        /// </summary>
        public RectTransform GetPage(int index)
        {
            if (index >= 0 && index < _pages.Count)
            {
                return _pages[index];
            }
            return null;
        }

        /// <summary>
        /// Listeners are combined into one multicast delegate; adding the same one twice makes it
        /// fire twice.
        /// </summary>
        public void AddPageLoadedListener(OnPageLoaded callback)
        {
            if (this._callback == null)
            {
                this._callback = callback;
            }
            else
            {
                this._callback += callback;
            }
        }

        /// <summary>
        /// Removing a listener that was never added leaves the delegate unchanged; removing the
        /// last one sets it back to null.
        /// </summary>
        public void RemovePageLoadedListener(OnPageLoaded callback)
        {
            if (this._callback != null)
            {
                this._callback -= callback;
            }
        }

        public void AddPage(RectTransform page)
        {
            this.AddPageAt(page, _pages.Count);
        }

        /// <summary>
        /// An index past the end is clamped to an append, and a negative index makes List.Insert
        /// throw. A page that is already registered is ignored. The page gets centred anchors, but
        /// its position is set only by Reinitialize.
        /// </summary>
        public void AddPageAt(RectTransform page, int index)
        {
            if (this._pages.Contains(page))
                return;

            index = Mathf.Min(index, _pages.Count);
            this._pages.Insert(index, page);

            page.anchorMax = new Vector2(0.5f, 0.5f);
            page.anchorMin = new Vector2(0.5f, 0.5f);
            page.pivot = new Vector2(0.5f, 0.5f);
            // Passing false keeps the page's local layout values instead of preserving its world
            // position.
            page.SetParent(this._content, false);
        }

        /// <summary>
        /// Removes the page from the list and destroys its object, even if it was not registered.
        /// Dots, content size and the current index change only at the next Reinitialize.
        /// </summary>
        public void RemovePage(RectTransform page)
        {
            this._pages.Remove(page);
            GameObject.Destroy(page.gameObject);
        }

        public void RemovePageAt(int index)
        {
            if (index < 0 || index >= this._pages.Count)
                return;

            var page = this._pages[index];
            this.RemovePage(page);
        }

        /// <summary>
        /// Each removal shrinks the list, so the loop ends once it is empty.
        /// </summary>
        public void RemoveAllPages()
        {
            while (_pages.Count > 0)
            {
                this.RemovePage(_pages[_pages.Count - 1]);
            }
        }

        /// <summary>
        /// Clamps the target to the registered pages and does nothing when it equals the current
        /// page, so arrow clicks at either end have no effect. Asking for page 5 with 3 pages goes
        /// to page 2.
        /// </summary>
        public void SwitchToPage(int pageIndex)
        {
            // With no pages, count - 1 is -1, and the Max below then makes it 0.
            pageIndex = Mathf.Min(pageIndex, _pages.Count - 1);
            pageIndex = Mathf.Max(0, pageIndex);
            if (_currentIndex == pageIndex)
                return;

            _currentIndex = pageIndex;

            // Turning this dot on lets the toggle group turn the previous dot off; its listener
            // then returns early because _currentIndex is already updated.
            if (this.pageNodeGroup)
                this.pageNodeGroup.transform.GetChild(_currentIndex).GetComponent<Toggle>().isOn = true;

            if (pageLeftBtn)
                pageLeftBtn.gameObject.SetActive(_currentIndex > 0);
            if (pageRightBtn)
                pageRightBtn.gameObject.SetActive(_currentIndex < _pages.Count - 1);

            var offset = -this.OffsetXByIndex(_currentIndex);
            this.LocateContentWithAnimation(offset);
            this.CallPageLoaded();

            SoundManager.Instance.PlaySound(SoundType.MenuSwitch);
        }



        /// <summary>
        /// After the base drag ends, compares the scrolled distance with the current page's offset.
        /// Within 100 units the content tweens back; beyond that it moves one page forward if
        /// scrolled past the offset, and back otherwise. With width 800 on page 1 (offset 800),
        /// ending at 950 flips to page 2, while ending at 870 snaps back to 800.
        /// </summary>
        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            // Negating turns the anchored x into a positive distance scrolled from the first page.
            var xPos = -_content.anchoredPosition.x;
            var xOffset = this.OffsetXByIndex(_currentIndex);

            if (Mathf.Abs(xPos - xOffset) < this.pageFlipOffset)
            {
                var offsetDrag = -this.OffsetXByIndex(_currentIndex);
                this.LocateContentWithAnimation(offsetDrag);
                return;
            }

            if (xPos > xOffset)
            {
                this.SwitchToPage(_currentIndex + 1);
            }
            else
            {
                this.SwitchToPage(_currentIndex - 1);
            }
        }

        private void CallPageLoaded()
        {
            if (this._callback != null)
            {
                this._callback(this._currentIndex);
            }
        }

        /// <summary>
        /// Multiplies the clamped index by the page width: index 2 at width 800 gives 1600. Callers
        /// negate the result to get an anchored x.
        /// </summary>
        private float OffsetXByIndex(int index)
        {
            index = Mathf.Min(index, _pages.Count - 1);
            index = Mathf.Max(index, 0);

            return index * _pageSize.x;
        }

        /// <summary>
        /// Changes only x and keeps the content's current y.
        /// </summary>
        private void LocateContentDirectly(float newX)
        {
            if (_content == null)
                return;

            var anchor = _content.anchoredPosition;
            if (newX != anchor.x)
            {
                anchor.x = newX;
                _content.anchoredPosition = anchor;
            }
        }

        /// <summary>
        /// Tweens over 0.2 seconds with InOutSine. DOMoveX works in world space, so the target
        /// anchored x is converted by briefly assigning it, reading the world position and
        /// restoring the old value before the tween starts.
        /// </summary>
        private void LocateContentWithAnimation(float newX)
        {
            if (_content == null)
                return;

            var anchor = _content.anchoredPosition;
            if (newX == anchor.x)
                return;

            _content.anchoredPosition = new Vector2(newX, anchor.y);
            var targetWorldPos = _content.position;
            _content.anchoredPosition = anchor;



            var trans = _content.gameObject.GetComponent<Transform>();
            if (trans)
            {
                trans.DOMoveX(targetWorldPos.x, 0.2f).SetEase(Ease.InOutSine);
            }
        }
    }
}
