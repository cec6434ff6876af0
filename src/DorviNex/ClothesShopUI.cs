/*
 * Runs the clothes shop screen, where a PageScroller holds one page per coat in CharacterManager's
 * position order. Landing on a page makes that coat current and redraws its name, ability text,
 * life bonus and the owned, buy or share/follow controls. Open rebuilds the pages and a per-open
 * ownership cache that RefreshViews reads, and each successful payment, share or follow updates
 * it. While the shop is open, Update moves the character camera along x in step with the scroll.
 * Leaving goes through Out: the out animation runs the pending _beforeCompleteCallback, which
 * opens the map, and then OnOutComplete closes this UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using FensaTra;

namespace DorviNex
{
    public class ClothesShopUI : UIBase
    {
        private delegate void OnComplete();

        [Header("Button")]
        public Button homeBtn;
        public Button selectBtn;
        public Button unownedBtn;
        public Button shareBtn;

        [Header("Text")]
        public Text nameTxt;
        public Text descTxt;
        public Text priceTxt;
        public Text starTxt;
        public Text buyDescTxt;
        public Text heartBuffTxt;

        [Header("MainButton")]
        public GameObject ownedObj;
        public GameObject unownedObj;
        public Image buyImage;
        public Sprite buySprite;
        public Sprite shareSprite;

        [Header("Other")]
        public GameObject lockObj;
        public GameObject pagePrefab;
        public PageScroller pageScroll;
        public GameObject heartBuffObj;
        
        /// <summary>
        /// World units of camera x per pixel of scroll. It is recomputed after each Reinitialize,
        /// because the page size it divides by comes from the scroller.
        /// </summary>
        private float _scrollScaleX;

        private Animator _animator;
        private CoatData _currentData;
        /// <summary>
        /// Camera returned by CharacterManager.Show in Open. It is null before Open and after
        /// Close, which keeps Update idle.
        /// </summary>
        private Transform _targetCamera;
        private Text _btnTxt;
        private Outline _btnTxtOutLine;

        /// <summary>
        /// Run by the out animation's OnBeforeOutComplete event. Home and Select set it to open the
        /// map, and Open clears it.
        /// </summary>
        private OnComplete _beforeCompleteCallback;
        /// <summary>
        /// Owned flag per coat id, filled for every coat in Open and cleared in Close. RefreshViews
        /// reads it through the indexer, so any coat shown needs an entry.
        /// </summary>
        private Dictionary<int, bool> _ownedByCoatId;

        void Awake()
        {
            _animator = GetComponent<Animator>();
            // The out clip carries two events: OnBeforeOutComplete runs the pending callback, and
            // OnOutComplete closes the UI. The in clip's event re-enables the touch that Open
            // turned off.
            _animator.AddCompleteEvent("ClothesShopIn", "OnInComplete")
                .AddCompleteEvent("ClothesShopOut", "OnOutComplete")
                .AddCompleteEvent("ClothesShopOut", "OnBeforeOutComplete", -5);

            homeBtn.onClick.AddListener(OnHomeBtn);
            selectBtn.onClick.AddListener(OnSelectBtn);
            shareBtn.onClick.AddListener(OnShareBtn);
            unownedBtn.onClick.AddListener(OnUnownedBtn);

            _btnTxt = unownedBtn.GetComponentInChildren<Text>();
            _btnTxtOutLine = unownedBtn.GetComponentInChildren<Outline>();

            _ownedByCoatId = new Dictionary<int, bool>();
            pageScroll.AddPageLoadedListener(OnPageLoaded);
        }

        private void OnPageLoaded(int pageIndex)
        {
            _currentData = Singleton<CharacterManager>.Instance.CoatDataByPosOrder(pageIndex);
            RefreshViews();
        }

        private void OnHomeBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            Out();
            // The callback is set after Out, but only the out animation's event reads it, so it
            // opens the map just before this UI closes.
            _beforeCompleteCallback = delegate() {
                Singleton<UIManager>.Instance.Open<GameMapUI>();
            };
        }

        private void OnShareBtn()
        {
            Singleton<DCManager>.Instance.ShareAvatar(_currentData.cid);
            Singleton<ShareManager>.Instance.ShareImage(ShareImageType.Character, null, _currentData.cid.ToString());
        }

        /// <summary>
        /// Touch is disabled first. The share and follow branches re-enable it at once without
        /// waiting for the result, and a missing purchase key re-enables it. A payment request
        /// leaves touch off until OnPaymentComplete runs.
        /// </summary>
        private void OnUnownedBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();
            CoatData unlockData = _currentData;

            switch (_currentData.lockType)
            {
                case CharacterLockType.StarOrMoney:
                    string purchaseKey = PurchaseHelper.PurchaseKeyByCoatId(_currentData.cid);

                    if (purchaseKey != null)
                    {
                        Singleton<PaymentManager>.Instance.RequestPayment(purchaseKey, OnPaymentComplete);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.EnableUITouch();
                    }

                    break;

                case CharacterLockType.Share:
                    Singleton<ShareManager>.Instance.ShareImage(ShareImageType.Character, result => OnShareOrFollowComplete(result, unlockData), _currentData.cid.ToString());
                    Singleton<UIManager>.Instance.EnableUITouch();
                    break;

                case CharacterLockType.Follow:
                    Singleton<DCManager>.Instance.HitFollowInStore();

                    Singleton<ShareManager>.Instance.FollowMainPage(result => OnShareOrFollowComplete(result, unlockData));
                    Singleton<UIManager>.Instance.EnableUITouch();
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Share and follow results may arrive later, after the visible coat has changed, so the
        /// coat asked for comes with the result.
        /// </summary>
        private void OnShareOrFollowComplete(bool result, CoatData data)
        {
            if (result && data != null)
            {
                if(data.lockType == CharacterLockType.Share || data.lockType == CharacterLockType.Follow)
                {
                    if (data.lockType == CharacterLockType.Follow)
                    {
                        Singleton<DCManager>.Instance.GainAvatarByFollow();
                    }

                    // The cache is updated before RefreshViews so the redrawn page shows the coat
                    // as owned.
                    _ownedByCoatId[data.cid] = true;
                    Singleton<GameManager>.Instance.playerData.SnsGainAvatar(data.cid);
                    Singleton<CharacterManager>.Instance.ColorCharacter(data.cid);

                    if (pageScroll != null)
                    {
                        int index = Singleton<CharacterManager>.Instance.PosIndexByCoatId(data.cid);
                        // A coat that is not found gives a negative index, and the scroller then
                        // restarts on the first page.
                        pageScroll.Reinitialize(index >= 0 ? index : 0);
       
                        // The camera moves 3.5 world units across one page width; a page
                        // width of 700 gives a scale of 0.005 per pixel.
                        _scrollScaleX = 3.5f / pageScroll.PageSize.x;
                        RefreshViews();
                    }
                }
                
            }
        }

        private void OnSelectBtn()
        {
            Singleton<UIManager>.Instance.DisableUITouch();      
            // The chosen coat's id becomes the player's character before leaving.
            Singleton<GameManager>.Instance.playerData.characterId = _currentData.cid;
            Out();

            _beforeCompleteCallback = delegate() {
                Singleton<UIManager>.Instance.Open<GameMapUI>();
            };
        }

        /// <summary>
        /// Unlike share and follow, this reads _currentData when the result arrives, so it credits
        /// whichever coat is current then. Any message other than exactly Success only re-enables
        /// touch.
        /// </summary>
        private void OnPaymentComplete(string identifier, string message)
        {
            if (message == "Success")
            {
                Singleton<DCManager>.Instance.BuyAvatar(_currentData.cid);

                _ownedByCoatId[_currentData.cid] = true;
                Singleton<GameManager>.Instance.playerData.BuyAvatar(_currentData.cid);
                Singleton<CharacterManager>.Instance.ColorCharacter(_currentData.cid);
 
                if (pageScroll != null)
                {
                    int index = Singleton<CharacterManager>.Instance.PosIndexByCoatId(_currentData.cid);
                    pageScroll.Reinitialize(index >= 0 ? index : 0);
                   
                    _scrollScaleX = 3.5f / pageScroll.PageSize.x;
                    RefreshViews();
                }
                    
            }

            Singleton<UIManager>.Instance.EnableUITouch();
        }

        private void OnInComplete()
        {
            Singleton<UIManager>.Instance.EnableUITouch();
        }

        private void OnOutComplete()
        {
            Close();
        }

        private void OnBeforeOutComplete()
        {
            if (_beforeCompleteCallback != null)
            {
                _beforeCompleteCallback();
            }
        }

        private void Update()
        {
            if (_targetCamera == null)
            {
                return;
            }

            var pos = _targetCamera.position;
            // Content moves left as pages advance, so its x is negated. With 700-pixel pages, a
            // content x of -1400 puts the camera at x 7.0, which is two pages of 3.5 units.
            pos.x = -pageScroll.content.anchoredPosition.x * _scrollScaleX;

            _targetCamera.position = pos;
        }

        public override void Open()
        {
            base.Open();
            // Clearing it stops a callback left over from an earlier exit from firing on the next
            // out animation.
            _beforeCompleteCallback = null;

            _ownedByCoatId.Clear();
            Singleton<GameManager>.Instance.playerData.ClearNewClothFlag();
            CoatData data = null;
            var listCount = Singleton<CharacterManager>.Instance.CharacterAmountInStage();

            // Every coat in the stage gets an entry, with owned ones coloured and the rest
            // discoloured. Dictionary.Add throws if two positions share a coat id, and the Clear
            // above keeps a second Open from adding duplicates.
            for (int i = 0; i < listCount; ++i)
            {
                data = Singleton<CharacterManager>.Instance.CoatDataByPosOrder(i);
         
                if (data.own)
                {
                    _ownedByCoatId.Add(data.cid, true);
                    Singleton<CharacterManager>.Instance.ColorCharacter(data.cid);
                }
                else
                {
                    _ownedByCoatId.Add(data.cid, false);
                    Singleton<CharacterManager>.Instance.DiscolorCharacter(data.cid);
                }
            }

            Singleton<UIManager>.Instance.RemainDefaultBackground(BackType.Cloth);
            // Touch stays off until the in animation's OnInComplete.
            Singleton<UIManager>.Instance.DisableUITouch();
            _targetCamera = Singleton<CharacterManager>.Instance.Show(0);

            // The shop starts on the player's current character, found by characterId.
            _currentData = Singleton<CharacterManager>.Instance.CoatDataByCharacterId(Singleton<GameManager>.Instance.playerData.characterId, false);
            starTxt.text = Singleton<GameManager>.Instance.playerData.AllStar().ToString();

            // Pages are rebuilt from scratch, one per coat, so page index i matches
            // CoatDataByPosOrder(i) as used by OnPageLoaded.
            pageScroll.RemoveAllPages();
     
            for(int i = 0; i < listCount; ++i)
            {
                GameObject newPage = GameObject.Instantiate(pagePrefab);
                pageScroll.AddPage(newPage.GetComponent<RectTransform>());
            }

            var charPos = Singleton<CharacterManager>.Instance.PosIndexByCoatId(_currentData.cid);
            pageScroll.Reinitialize(charPos >= 0 ? charPos : 0);
            _scrollScaleX = 3.5f / pageScroll.PageSize.x;

            RefreshViews();
        }

        public override void Close()
        {
            base.Close();
            _ownedByCoatId.Clear();
            Singleton<UIManager>.Instance.ReleaseUseDefaultBackground();
            Singleton<CharacterManager>.Instance.Hide();
            // Clearing the camera stops Update from moving it once the UI is closed.
            _targetCamera = null;
        }

        private void Out()
        {
            _animator.SetBool("Out", true);
            Singleton<CharacterManager>.Instance.HideWithAnimation();

            // Also cancels the share and follow completion listens that OnUnownedBtn may have
            // started.
            Singleton<ShareManager>.Instance.CancelFollowCompleteListen();
            Singleton<ShareManager>.Instance.CancelShareCompleteListen();
        }

        private void RefreshViews()
        {
            nameTxt.text = HESingleton<Localizatron>.Instance.Translate(_currentData.nameKey);
            descTxt.text = _currentData.GetAbilityDesc("\n", false);
    
            // A life bonus of 2 shows as +2, and zero or less hides the bonus object.
            if (_currentData.additionLife > 0)
            {
                heartBuffObj.SetActive(true);
                heartBuffTxt.text = "+" + _currentData.additionLife;
            }
            else 
            {
                heartBuffObj.SetActive(false);
            }

            if (_ownedByCoatId[_currentData.cid])
            {
                lockObj.SetActive(false);
                buyDescTxt.gameObject.SetActive(false);

                ownedObj.SetActive(true);
                unownedObj.SetActive(false);
            }
            else
            {
                // Every lock type other than StarOrMoney goes here. Share picks the share texts,
                // and any other type gets the follow texts.
                if (_currentData.lockType != CharacterLockType.StarOrMoney)//share or follow
                {
                    lockObj.SetActive(true);
                    CommonFunc.SwitchChildActive(lockObj.transform, "NoStar", "Star");
                    buyDescTxt.gameObject.SetActive(true);
                    string descKey = null;
                    string btnTxtKey = null;

                    if (_currentData.lockType == CharacterLockType.Share)
                    {
                        descKey = "game_clothesshop_ui_shareget";
                        btnTxtKey = "game_clothesshop_ui_share";       
                    }
                    else
                    {
                        descKey = "game_clothesshop_ui_followget";
                        btnTxtKey = "game_clothesshop_ui_follow";          
                    }

                    buyDescTxt.text = HESingleton<Localizatron>.Instance.Translate(descKey);
                    _btnTxt.text =  HESingleton<Localizatron>.Instance.Translate(btnTxtKey);
                    // Components are written in 0–255 and divided by 255 because Color takes 0–1,
                    // so 242 becomes about 0.949.
                    _btnTxtOutLine.effectColor = (new Color(242.0f , 58.0f, 127.0f , 255.0f)) / 255.0f;

                    buyImage.sprite = shareSprite;
                    ownedObj.SetActive(false);
                    unownedObj.SetActive(true);
                }
                else
                {
                    // Star-or-money coats show their star price on the lock and the localized
                    // price on the button, using the buy sprite.
                    lockObj.SetActive(true);
                    CommonFunc.SwitchChildActive(lockObj.transform, "Star", "NoStar");
                    priceTxt.text = _currentData.star.ToString();
                    buyDescTxt.gameObject.SetActive(false);
                    _btnTxt.text = HESingleton<Localizatron>.Instance.Translate(_currentData.priceKey);
                    _btnTxtOutLine.effectColor = (new Color(28.0f, 85.0f, 184.0f , 255.0f)) / 255.0f;

                    buyImage.sprite = buySprite;
                    ownedObj.SetActive(false);
                    unownedObj.SetActive(true);
                }
            }
        }
    }

}
