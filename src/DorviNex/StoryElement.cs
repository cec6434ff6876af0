/*
 * Plays a story sequence. StorySprite entries give a prefab path, a texture name and a movie id.
 * StoryUI picks entry movieId − 1, loads that prefab asynchronously, adds text and arrow objects,
 * and types localized lines one character per storyTextTick. movieId and enterType must be set
 * before Open, which reads both. Line keys are story_{movieId}_{n}, and the comma-separated
 * story_{movieId}_txtend list gives the last line of each scene. A tap completes the current line
 * or advances; past the final end, the next UI is chosen by enterType and StoryUI unloads its
 * texture and children.
 */
namespace DorviNex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using FensaTra;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// 故事的资源配置
    /// </summary>
    [Serializable]
    public class StorySprite
    {
        [SerializeField]
        private string _prefabPath;

        [SerializeField]
        private string _bindingTexture;

        [SerializeField]
        private int _movieId;

        public StorySprite()
        {
            _prefabPath = null;
        }

        public string prefabPath
        {
            get { return _prefabPath; }
        }

        public string bindingTexture
        {
            get { return _bindingTexture; }
        }

        public int movieId
        {
            get { return _movieId; }
        }

    }

    /// <summary>
    /// 故事UI
    /// </summary>
    public class StoryUI : UIBase
    {
        /// <summary>
        /// 文本展示速度
        /// </summary>
        public float storyTextTick = 0.2f;
        
        /// <summary>
        /// 扩展文字Obj
        /// </summary>
        public GameObject storyUITextObj;

        /// <summary>
        /// 扩展箭头Obj
        /// </summary>
        public GameObject storyUIArrowObj;

        /// <summary>
        /// 每个层次的动画
        /// 动画id表示layer的id
        /// </summary>
        private Animator _storyAnimator;

        /// <summary>
        /// 层次物体表
        /// </summary>
        private GameObject _storyObj;

        /// <summary>
        /// 第几个故事
        /// </summary>
        private int _movieId;

        /// <summary>
        /// 进入故事类型
        /// </summary>
        private StoryEnterType _enterType;
        
        /// <summary>
        /// 结尾
        /// </summary>
        private List<int> _currentTxtEnd = new List<int>();

        /// <summary>
        /// Indexed by movieId − 1, so movie 1 uses sprites[0]; a movieId outside 1..Count goes
        /// straight to AllTextComplete.
        /// </summary>
        public List<StorySprite> sprites;

        /// <summary>
        /// 故事段数
        /// </summary>
        private int _textIndex;

        private LoadingWindow _loadingWindow;
        
        /// <summary>
        /// 当前展示的信息
        /// </summary>
        private StorySprite _currentData;

        /// <summary>
        /// 故事文本
        /// </summary>
        private Text _storyText;

        /// <summary>
        /// 箭头部分
        /// </summary>
        private GameObject _arrowObj;

        /// <summary>
        /// _textStr holds the full current line, _textLength counts the characters shown, and
        /// _textTime holds the seconds until the next character.
        /// </summary>
        private string _textStr;
       
        private int _textLength;

        private float _textTime;

        private GameObject _storyPrefab;

       
        public int movieId
        {
            set { _movieId = value; }
        }

        public StoryEnterType enterType
        {
            set { _enterType = value; }
        }

        /// <summary>
        /// True from the start of Loading until the prefab is set up, and taps, Update and SkipAll
        /// do nothing meanwhile. If the prefab fails to load, it stays true.
        /// </summary>
        public bool inLoading { get; private set; }

        #region Unity Lifecycle
        private void Awake()
        {
            CommonFunc.AddEventCallToGameObject(gameObject, EventTriggerType.PointerDown, (eventData) =>
            {
                OnScreenTapped();
            });
        }
        
        private void Update()
        {
            if (inLoading)
            {
                return;
            }
            // Null until Loading creates the arrow, and null again after the close coroutine
            // resets it.
            if (_arrowObj == null)
            {
                return;
            }
            if (!_arrowObj.activeSelf)
            {
                // Typing runs only while the arrow is hidden. Each time the timer passes zero, one
                // more character shows and storyTextTick is added back; e.g. a tick of 0.2 and a
                // 10-character line take about 2 seconds.
                _textTime -= Time.deltaTime;
                if (_textTime <= 0.0f)
                {
                    _textLength++;
                    if (_textLength <= _textStr.Length)
                    {
                        _storyText.text = _textStr.Substring(0, _textLength);
                        _textTime += storyTextTick;
                    }
                    else
                    {
                        //显示向下箭头
                        _arrowObj.SetActive(true);

                        // Once the length passes the string, the arrow shows and the counters
                        // reset; e.g. a 5-character line shows the arrow on the sixth tick.
                        _textLength = 0;
                        _textTime = 0.0f;
                    }
                }
            }
        }

        private void OnScreenTapped()
        {
            if (inLoading)
            {
                return;
            }
            // The first tap on a line that is still typing shows it whole along with the arrow. A
            // tap while the arrow is shown moves to the next line.
            if (_arrowObj.activeSelf)
            {
                PlayNextText();
            }
            else
            {
                _storyText.text = _textStr;
                _textLength = 0;
                _textTime = 0.0f;
                _arrowObj.SetActive(true);
            }
        }

        private void PlayNextText()
        {
            _textIndex++;

            // The last txtend value is the final line index; e.g. with "3,7" the story ends when
            // the index reaches 8.
            if (_textIndex > _currentTxtEnd[_currentTxtEnd.Count - 1])
            {
                AllTextComplete();
            }
            else
            {
                _storyText.text = string.Empty;
                // For example, movie 2 with index 4 gives the key story_2_4.
                _textStr = HESingleton<Localizatron>.Instance.Translate(
                    ("story_" + _movieId.ToString() + "_" + _textIndex.ToString()));
                _textLength = 0;
                // Starting the timer at one tick delays the first character by storyTextTick.
                _textTime = storyTextTick;

                _arrowObj.SetActive(false);

                foreach (var end in _currentTxtEnd)
                {
                    if (end == _textIndex - 1)
                    {
                        _storyAnimator.SetTrigger("Next");
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// 文字栏全部播放完毕
        /// </summary>
        private void AllTextComplete()
        {
            // Touch is disabled before the next UI opens; only the Movie case enables it again
            // here.
            Singleton<UIManager>.Instance.DisableUITouch();

            // Reports the end of this movieId to player data on every exit path: finished,
            // skipped, or no sprite entry.
            Singleton<GameManager>.Instance.playerData.MoviePlayEnd(_movieId);

            switch (_enterType)
            {
                case StoryEnterType.BeforeLevel:
                    Singleton<UIManager>.Instance.Open<InGameUI>();
                    break;
                case StoryEnterType.AfterLevel:
                    Singleton<SoundManager>.Instance.StopMusic();
                    Singleton<UIManager>.Instance.Open<GameWinUI>();
                    break;
                case StoryEnterType.Movie:
                    Singleton<UIManager>.Instance.EnableUITouch();
                    break;
            }

            Close();
        }

        #endregion

        #region Open/Close
        public override void Open()
        {
            base.Open();

            // Sound is paused only when it is enabled; UnLoadResAndClose resumes it under the same
            // check.
            if (Singleton<GameManager>.Instance.playerData.isSoundEnable)
            {
                Singleton<SoundManager>.Instance.PauseSound();
            }

            _textIndex = 0;
            _currentTxtEnd.Clear();
            string txtEndValue = HESingleton<Localizatron>.Instance.Translate("story_" + _movieId + "_txtend");
            if (!string.IsNullOrEmpty(txtEndValue))
            {
                // For example, "3,7" gives ends 3 and 7; entries that fail int.TryParse are
                // skipped.
                string[] parts = txtEndValue.Split(',');
                int txtEnd;
                foreach (string str in parts)
                {
                    if (int.TryParse(str,out txtEnd))
                    {
                        _currentTxtEnd.Add(txtEnd);
                    }
                }
            }

            // An out-of-range id finishes without loading, and Close then finds _storyObj null.
            var index = _movieId - 1;
            if (index < 0 || index >= sprites.Count)
            {
                AllTextComplete();
            }
            else
            {
                _currentData = sprites[index];
                StartCoroutine(Loading());
            }
        }

        public override void Close()
        {
            StartCoroutine(UnLoadResAndClose());
        }

        public void SkipAll()
        {
            // Ignored during loading, because the text and arrow objects may not exist yet.
            if (!inLoading)
            {
                AllTextComplete();
            }
        }

        /// <summary>
        /// Resumes sound, unloads the bound texture and destroys the loaded scene, if any, and every
        /// child before resetting state; base.Close runs two frames later.
        /// </summary>
        private IEnumerator UnLoadResAndClose()
        {
            if (Singleton<GameManager>.Instance.playerData.isSoundEnable)
            {
                Singleton<SoundManager>.Instance.ResumeSound();
            }
            

            // A story ended before anything loaded has no scene to unload.
            if (_storyObj != null)
            {
                //去除texture
                var imageList = _storyObj.GetComponentsInChildren<Image>();
                for (var i = 0; i < imageList.Length; i++)
                {
                    var texture = imageList[i].mainTexture;
                    // Only the first Image whose main texture name matches bindingTexture is
                    // unloaded.
                    if (texture.name == _currentData.bindingTexture)
                    {
                        Resources.UnloadAsset(texture);
                        break;
                    }
                }
                //销毁prefab
                Destroy(_storyObj);
            }

            yield return new WaitForEndOfFrame();
            //销毁资源结束

            var t = transform;
            var count = t.childCount;
            for (var i = count - 1; i >= 0; i--)
            {
                // Removes every child, including the text and arrow copies made by Loading.
                DestroyObject(t.GetChild(i).gameObject);
            }

            _movieId = 0;
            _enterType = StoryEnterType.None;
            
            _loadingWindow = null;
            _currentData = null;
            _storyAnimator = null;
            _storyPrefab = null;
            _storyObj = null;
            _arrowObj = null;
            _storyText = null;
            _currentTxtEnd.Clear();

            yield return new WaitForEndOfFrame();

            base.Close();
        }

        private IEnumerator Loading()
        {
            inLoading = true;
            if (_enterType == StoryEnterType.Movie)
            {
                // Only Movie entries show a loading window; other entry types load without one.
                _loadingWindow = Singleton<UIManager>.Instance.PopWindow(UIWindow.Loading) as LoadingWindow;
                //等待一帧，确保LoadingWindow至少显示了一次
                yield return new WaitForEndOfFrame();
            }

            //加载storyUIPrefab
            var request = Resources.LoadAsync<GameObject>(_currentData.prefabPath);
            // Polls the async request once per frame until the prefab is available.
            while (!request.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            _storyPrefab = request.asset as GameObject;
            if (_storyPrefab != null)
            {
                // The loading window closes only after a successful load.
                if (_loadingWindow != null)
                {
                    _loadingWindow.Close();
                    _loadingWindow = null;
                }

                var go = Instantiate(_storyPrefab);
                go.name = _storyPrefab.name;
                go.transform.SetParent(transform, false);

                _storyObj = go;
                _storyAnimator = go.GetComponent<Animator>();

                var textObj = Instantiate(storyUITextObj);
                
                textObj.name = storyUITextObj.name;
                textObj.transform.SetParent(transform, false);
                _storyText = textObj.GetComponent<Text>();
                _storyText.gameObject.SetActive(true);
                var localizationFont = textObj.GetComponent<LocalizationFont>();
                // Applies UIManager's current font to the story text.
                localizationFont.ApplyTextFontByConfig(Singleton<UIManager>.Instance.currentFont);

                _arrowObj = Instantiate(storyUIArrowObj);
               _arrowObj.name = storyUIArrowObj.name;
                _arrowObj.transform.SetParent(transform, false);
                // Hiding the arrow lets Update start typing the first line that PlayNextText sets
                // up.
                _arrowObj.SetActive(false);

                // PlayNextText moves _textIndex from 0 to 1, so the first line key is
                // story_{movieId}_1.
                PlayNextText();
                inLoading = false;
            }

        }

        #endregion

    }
}
