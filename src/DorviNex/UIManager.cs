/*
 * Singleton that builds and drives the game's UI. Awake picks the language font, instantiates the
 * theme's front panels, windows and panels hidden into their containers, creates the themed
 * background and raises a touch-blocking mask. Other code opens, closes and finds UI by type
 * through the three lists built here, pops windows by UIWindow value and reference-counts the
 * default background. OnBackTap picks the topmost active window or panel and acts on its concrete
 * type.
 */
using System;
using System.Collections.Generic;
using FensaTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DorviNex
{
    //管理UI颜色和界面，管理界面需要在OnBackTap 里加逻辑
    public class UIManager : Singleton<UIManager>
    {
        [Header("Theme")]
        private Theme _theme;

        #region ui 层级画布
        public Canvas shareCanvas;
        public Canvas frontCanvas;
        public Canvas midCanvas;
        public Canvas backCanvas;
        #endregion
        #region ui 层级
        public RectTransform frontPanelContainer;
        public RectTransform panelContainer;
        public RectTransform windowContainer;
        #endregion
        public Camera uiCamera;
        /// <summary>
        /// Duration passed to Background.ChangeColor when RemainDefaultBackground recolours. The
        /// initial colouring in InitializeBackground uses 0 instead.
        /// </summary>
        public float colorPeriod = 0.5f; 

        [SerializeField]
        private ThemeData[] _themeData;
        private Background _defaultBackground = null;

        [Header("Other")]
        public GameObject touchMask;

        #region 多语言字体
        [HideInInspector]
        public List<Font> fonts = new List<Font>(FONT_LANG_ORDERS.Count);

        //本表字体数量和种类要和 LocalizationLanguage.LocalLanguageTable 相对应
        public static readonly List<string> FONT_LANG_ORDERS = new List<string>(new string[]
        {
            Language.LangCodeToStr(LanguageCode.en_US),
            Language.LangCodeToStr(LanguageCode.zh_CN),
            Language.LangCodeToStr(LanguageCode.ja_JP),
            Language.LangCodeToStr(LanguageCode.ko_KR),
            Language.LangCodeToStr(LanguageCode.fr_FR),
            Language.LangCodeToStr(LanguageCode.de_DE),
            Language.LangCodeToStr(LanguageCode.es_ES),
            Language.LangCodeToStr(LanguageCode.zh_TW)
        });

        [HideInInspector]
        public Font currentFont;

        void Awake()
        {
            // IndexOf gives -1 for a language missing from FONT_LANG_ORDERS, and this indexer then
            // throws. If the current language is the zh_CN string, fonts[1] is used.
            currentFont = fonts[FONT_LANG_ORDERS.IndexOf(Language.GetLocalizationLang())];
            _theme = Theme.Normal;
            // Comes after currentFont is set because each instantiated UI receives that font. The
            // touch mask then stays up until EnableUITouch runs.
            InitializeUI();
            DisableUITouch();
        }
        #endregion

        void Update()
        {
            //快点一次，播放一次声音
            if (Input.GetMouseButtonDown(0) 
                || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                // The sound plays when a press begins while the EventSystem's selected object has
                // a Button.
                GameObject obj = EventSystem.current.currentSelectedGameObject;
                if (obj != null && obj.GetComponent<Button>())
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundType.BtnClick);
                }
            }
        }

        public bool IsUIInStage<T>() where T : UIBase
        {
            T ui = FindUI<T>();
            if (ui != null && ui.gameObject.activeSelf)
            {
                return true;
            }
            return false;
        }

        public void SetUITopOffset(float offset)
        {
            SetUIContainerTopOffset(frontPanelContainer, offset);
            SetUIContainerTopOffset(panelContainer, offset);
            SetUIContainerTopOffset(windowContainer, offset);
        }


        /// <summary>
        /// offsetMax.y is the top edge's distance from its anchor. With a stretched container, -80
        /// pulls the top edge down 80 units; the x offset is kept.
        /// </summary>
        void SetUIContainerTopOffset(RectTransform target, float topOffset)
        {
            target.offsetMax = new Vector2(target.offsetMax.x, topOffset);
        }

        public void ClearUITopOffset()
        {
            //UIContainer 置和背景一样大
            SetUIContainerTopOffset(frontPanelContainer, 0);
            SetUIContainerTopOffset(panelContainer, 0);
            SetUIContainerTopOffset(windowContainer, 0);
        }

        /// <summary>
        /// Windows take priority: the last active entry in _windowList counts as topmost. Panels
        /// are searched only when no window is active. List order comes from prefab order in
        /// InitializeBaseUI.
        /// </summary>
        public void OnBackTap()
        {
            UIBase top = null;
            for (int i = _windowList.Count - 1; i >= 0; i--)
            {
                if (_windowList[i].gameObject.activeSelf)
                {
                    top = _windowList[i];
                    break;
                }
            }

            if (top == null)
            {
                for (int i = _uiCtrlList.Count - 1; i >= 0; i--)
                {
                    if (_uiCtrlList[i].gameObject.activeSelf)
                    {
                        top = _uiCtrlList[i];
                        break;
                    }
                }
            }

            if (top == null)
            {
                return;
            }
            
            //屏蔽LoadingWindow Back 按钮
            LoadingWindow loadingWindow = top as LoadingWindow;
            // While a loading window is on top, back does nothing.
            if (loadingWindow != null)
            {
                return;
            }
            
            //check window
            WindowBase window = top as WindowBase;
            // Closes every active window flagged closeWhenBackTapped, not only the top one. An
            // unflagged top window falls through to the type checks below.
            if (window != null && window.closeWhenBackTapped)
            {
                foreach (WindowBase ui in _windowList)
                {
                    if (ui.closeWhenBackTapped && ui.gameObject.activeSelf)
                    {
                        ui.Close();
                    }
                }
                return;
            }

            //check StoryUI
            StoryUI storyUI = top as StoryUI;
            if (storyUI != null)
            {
                storyUI.SkipAll();
                return;
            }

            //check TutorialWindow
            TutorialWindow tutorial = top as TutorialWindow;
            if (tutorial != null)
            {
                tutorial.SkipAll();
                return;
            }

            InGameUI inGameUI = top as InGameUI;
            if (inGameUI != null)
            {
                inGameUI.DoBack();
                return;
            }

            GameWinUI winUi = top as GameWinUI;
            if (winUi != null)
            {
                winUi.Close();
                Open<GameMapUI>();
                return;
            }

            GameOverUI overUi = top as GameOverUI;
            if (overUi != null)
            {
                overUi.Close();
                Open<GameMapUI>();
                return;
            }

            HomeUI homeUi = top as HomeUI;
            if (homeUi != null)
            {
                // Quitting happens in OnQuitCallback, and only when the dialog reports 2.
                HEPlatform.ShowDialog(OnQuitCallback, string.Empty, HESingleton<Localizatron>.Instance.Translate("dialog_message_quitconfirm")
                    , string.Empty, HESingleton<Localizatron>.Instance.Translate("common_cancel")
                    , HESingleton<Localizatron>.Instance.Translate("common_yes"));
                return;
            }

            //如果是准备着开始开始界面，back功能表示启动游戏
            if (Singleton<GameManager>.Instance.IsGameStatus(GameStatusType.WAITING_FOR_START))
            {
                foreach (WindowBase ui in _windowList)
                {
                    if (ui.gameObject.activeSelf)
                    {
                        ui.Close();
                    }
                }
                foreach (UIBase ui in _uiCtrlList)
                {
                    if (ui.gameObject.activeSelf)
                    {
                        ui.Close();
                    }
                }
                Open<HomeUI>();
                return;
            }
        }

        /// <summary>
        /// 退出游戏的回调
        /// </summary>
        /// <param name="value"></param>
        public void OnQuitCallback(int value)
        {
            if (value == 2) Application.Quit();
        }

        List<FensaTra.UIBase> _uiCtrlList;
        
        public void Open<T>() where T : UIBase
        {
            // Opens only the first panel of type T and ignores the front list. Close<T> instead
            // closes every match in both panels and front UI.
            if (_uiCtrlList != null)
            {
                foreach (FensaTra.UIBase ui in _uiCtrlList)
                {
                    if (ui is T)
                    {
                        ui.Open();
                        break;
                    }
                }
            }
        }

        public void Close<T>() where T : UIBase
        {
            if (_uiCtrlList != null)
            {
                foreach (FensaTra.UIBase ui in _uiCtrlList)
                {
                    if (ui is T)
                    {
                        ui.Close();
                    }
                }
            }
            
            if (_frontList != null)
            {
                foreach (UIBase ui in _frontList)
                {
                    if (ui is T)
                    {
                        ui.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match in the panels, then the front list. _windowList is not searched;
        /// FindWindow covers windows.
        /// </summary>
        public T FindUI<T>() where T : UIBase
        {
            if (_uiCtrlList != null)
            {
                foreach (UIBase ui in _uiCtrlList)
                {
                    if (ui is T)
                    {
                        return ui as T;
                    }
                }
            }

            if (_frontList != null)
            {
                foreach (UIBase ui in _frontList)
                {
                    if (ui is T)
                    {
                        return ui as T;
                    }
                }
            }
            return null;
        }

        List<WindowBase> _windowList;
        List<FensaTra.UIBase> _frontList;

        /// <summary>
        /// Searches the windows first, then front entries that are WindowBase.
        /// </summary>
        public WindowBase FindWindow(UIWindow windowType)
        {
            if (_windowList != null)
            {
                foreach (WindowBase window in _windowList)
                {
                    if (window.windowType == windowType)
                    {
                        return window;
                    }
                }
            }
            if (_frontList != null)
            {
                foreach (UIBase ui in _frontList)
                {
                    WindowBase window = ui as WindowBase;
                    if (window != null && window.windowType == windowType)
                    {
                        return window;
                    }
                }
            }
            return null;
        }

        private int _defaultBgCount;

        public void RemainDefaultBackground(BackType backType = BackType.Default)
        {
            // Each call needs a matching ReleaseUseDefaultBackground. The background stays shown
            // while the count is above zero, so two callers keep it up until both release.
            _defaultBgCount++;
            RefreshDefaultBackground();
            if (_defaultBackground && _defaultBackground.gameObject.activeSelf)
            {
                var color = BackColorByType(backType);
                // BackColorByType returns the background colour first and the icon colour second,
                // so they are passed swapped: icon, then background.
                _defaultBackground.ChangeColor(color[1],color[0],colorPeriod);
            }

        }

        public void ReleaseUseDefaultBackground()
        {
            // Unmatched releases push the count below zero. The background then stays hidden until
            // enough Remain calls raise it above zero again.
            _defaultBgCount--;
            RefreshDefaultBackground();
        }

        public void DisableUITouch()
        {
            if (touchMask && !touchMask.activeSelf)
            {
                touchMask.SetActive(true);
            }
        }

        public void EnableUITouch()
        {
            if (touchMask && touchMask.activeSelf)
            {
                touchMask.SetActive(false);
            }
        }

        public WindowBase PopWindow(UIWindow window)
        {
            if (_windowList == null || window == UIWindow.Empty)
            {
                return null;
            }

            // Opens the first inactive window of that type and skips open ones. Returns null when
            // every matching window is already open or none exists.
            for (int i = 0; i < _windowList.Count; i++)
            {
                if (_windowList[i].windowType == window && !_windowList[i].gameObject.activeSelf)
                {
                    _windowList[i].Open();
                    return _windowList[i];
                }
            }

            foreach (UIBase ui in _frontList)
            {
                WindowBase w = ui as WindowBase;
                if (w != null && w.windowType == window && !w.gameObject.activeSelf)
                {
                    w.Open();
                    return w;
                }
            }
            return null;
        }

        void RefreshDefaultBackground()
        {
            if (_defaultBgCount > 0)
            {
                DisplayDefaultBackground();
            }
            else
            {
                HideDefaultBackground();
            }
        }

        void DisplayDefaultBackground()
        {
            if (_defaultBackground && !_defaultBackground.gameObject.activeSelf)
            {
                _defaultBackground.gameObject.SetActive(true);
            }
        }

        void HideDefaultBackground()
        {
            if (_defaultBackground && _defaultBackground.gameObject.activeSelf)
            {
                _defaultBackground.gameObject.SetActive(false);
            }
        }

        private void ReplaceUIFont(UIBase ui, Font font)
        {
            // includeInactive is true because InitializeBaseUI deactivates each instance before
            // its fonts are replaced.
            LocalizationFont[] localFonts = ui.GetComponentsInChildren<LocalizationFont>(true);
            foreach (LocalizationFont localFont in localFonts)
            {
                localFont.ApplyTextFontByConfig(font);
            }

        }

        void InitializeUI()
        {
            int index = (int)_theme;
            ThemeData td = null;
            // Theme values out of range fall back to the first entry, so _themeData needs at least
            // one element.
            if (index >= 0 && index < _themeData.Length)
            {
                td = _themeData[index];
            }
            else
            {
                td = _themeData[0];
            }

            InitializeFront(td);
            InitializeWindows(td);
            InitializePanels(td);
            InitializeBackground(td);
        }

        void InitializeFront(ThemeData td)
        {
            if (_frontList == null)
            {
                _frontList = new List<UIBase>();
            }

            InitializeBaseUI<UIBase>(frontPanelContainer, td.frontPrefabs, _frontList);
        }

        void InitializeWindows(ThemeData td)
        {
            if (_windowList == null)
            {
                _windowList = new List<WindowBase>();
            }

            InitializeBaseUI<WindowBase>(windowContainer, td.windowPrefabs, _windowList);
        }

        void InitializePanels(ThemeData td)
        {
            if (_uiCtrlList == null)
            {
                _uiCtrlList = new List<FensaTra.UIBase>();
            }

            InitializeBaseUI<UIBase>(panelContainer, td.panelPrefabs, _uiCtrlList);
        }

        private Color[] BackColorByType(BackType backType = BackType.Default)
        {
            Color[] color = new Color[2]
            {
                Const.DefaultTemplet_BgColor,
                Const.DefaultTemplet_IconColor,
            };
            // Only the Normal theme with Default or Cloth gets the cup colours. Other back types
            // and themes keep the default pair.
            if (_theme == Theme.Normal)
            {
                switch (backType) {
                    case BackType.Default:
                        color[0] = Const.CupTemplet_BgColor;
                        color[1] = Const.CupTemplet_IconColor;
                        break;
                    case BackType.Cloth:
                        color[0] = Const.CupTemplet_BgColor;
                        color[1] = Const.CupTemplet_IconColor;
                        break;
                }

                return color;
            }
            return color;
        }

        private void InitializeBackground(ThemeData td)
        {
            if (_defaultBackground != null)
            {
                // The old background is destroyed first, so repeated initialisation keeps a single
                // background.
                DestroyObject(_defaultBackground.gameObject);
                _defaultBackground = null;
            }

            if (td.backPrefab == null)
            {
                return;
            }
            GameObject bg = Instantiate(td.backPrefab);
            bg.transform.SetParent(backCanvas.transform, false);
            bg.name = td.backPrefab.name;
            _defaultBackground = bg.GetComponent<Background>();

            Color[] colors = BackColorByType();
            Camera.main.backgroundColor = colors[0];
            // The colours are applied instantly with period 0. The background then starts hidden
            // with a count of zero until someone calls RemainDefaultBackground.
            _defaultBackground.ChangeColor(colors[1], colors[0], 0);
            HideDefaultBackground();
            _defaultBgCount = 0;
        }

        private void InitializeBaseUI<T>(Transform container, GameObject[] prefabs, List<T> list)
        {
            if (container == null)
            {
                return;
            }

            //remove all children of container
            int childCnt = container.childCount;
            // Clears existing children backwards, so re-initialising replaces the UI instead of
            // stacking copies. Destroy completes at frame end.
            for (int i = childCnt - 1; i >= 0; i--)
            {
                DestroyObject(container.GetChild(i).gameObject);
            }

            if (prefabs == null)
            {
                return;
            }

            //实例化预制内容
            GameObject go = null;
            RectTransform goTransform = null;
            for (int i = 0; i < prefabs.Length; i++)
            {
                go = Instantiate(prefabs[i]);
                if (go != null)
                {
                    go.name = prefabs[i].name;
                }
                if (go == null)
                {
                    continue;
                }

                // Instances start inactive, so nothing shows until opened.
                go.SetActive(false);

                goTransform = go.GetComponent<RectTransform>();

                // A prefab without a RectTransform is still instantiated but stays unparented.
                if (goTransform != null)
                {
                    goTransform.SetParent(container, false);
                }

                T component = go.GetComponent<T>();

                // Objects lacking a T component are created but not tracked, so Open, Close and
                // Find never reach them.
                if (component != null)
                {
                    if (list != null)
                    {
                        list.Add(component);
                    }
                }

                UIBase uiBase = component as UIBase;
                if (uiBase != null)
                {
                    ReplaceUIFont(uiBase, currentFont);
                }
            }
        }
    }
}
