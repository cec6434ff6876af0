/*
 * Helpers that pop a specific window, fill its widgets, and set its callbacks after PopWindow;
 * this works because the windows bind their buttons later. Payment and ad results arrive as
 * callbacks, and the caller's completion actions run only on success.
 */
using FensaTra;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace DorviNex
{
    static class WindowUtil
    {
        public static void PopBuyGameWindow(System.Action paymentComplete, System.Action paymentFailed = null)
        {
            // okBtnOnClick replaces the default close binding, so the OK button starts a payment
            // instead of closing the window.
            OkWindow paymentWindow = Singleton<UIManager>.Instance.PopWindow(UIWindow.Payment) as OkWindow;
            paymentWindow.okBtnOnClick = () =>
            {
                Singleton<PaymentManager>.Instance.RequestPayment(PurchaseHelper.RemoveAdsPurchaseKey(), (identifier, message) =>
                {
                    // Only the exact strings "Success" and "Error" lead to action.
                    // "IapConfigSuccess" and any other message are ignored, and the window stays
                    // open.
                    if (message == "Success")
                    {
                        //购买成功
                        paymentWindow.Close();
                        paymentComplete();
                    }
                    else if (message == "Error")
                    {
                        //失败
                        if (paymentFailed != null)
                        {
                            paymentFailed();
                        }
                    }
                    else if (message == "IapConfigSuccess")
                    {
                        //配置文件成功
                    }
                });
            };
        }

        public static MultiBtnWindow PopEnergyChargeWindow(System.Action movieComplete, System.Action chargeComplete,
            System.Action cancelCallback = null, bool autoClose = true)
        {
            MultiBtnWindow window = Singleton<UIManager>.Instance.PopWindow(UIWindow.EnergyCharge) as MultiBtnWindow;
            PlayerData playerData = Singleton<GameManager>.Instance.playerData;
            // Shows the current energy over the total, for example "3/5".
            window.textList[0].text = playerData.intEnergy + "/" + playerData.totalEnergy;
            window.textList[1].text = CommonFunc.TransSecondToString(playerData.energyTotalRecSec, false);
            // Refreshes the recovery countdown text on a 1 second timer while the window is open.
            Timer textTimer = Timer.CreateTimer(1f, () => { window.textList[1].text = CommonFunc.TransSecondToString(playerData.energyTotalRecSec, false); }, true, string.Empty);
            // The timer is destroyed when the window closes so it does not outlive it.
            window.onClose = () => { Object.Destroy(textTimer); };
            window.multiBtnOnClick = btnIndex =>
            {
                switch (btnIndex)
                {
                    case 0: //看广告
                        Singleton<DCManager>.Instance.HitAdPlusInEnergy();
                        AdManager.Instance.ShowAdVideo(new ShowOptions()
                        {
                            resultCallback = result =>
                            {
                                switch (result)
                                {
                                    // Only a finished video counts. On Failed or Skipped the
                                    // window stays open and movieComplete is not called.
                                    case ShowResult.Finished:
                                        if (autoClose)
                                            window.Close();
                                        movieComplete();
                                        break;
                                    case ShowResult.Failed:
                                        break;
                                    case ShowResult.Skipped:
                                        break;
                                }
                            }
                        });
                        break;
                    case 1: //直接购买
                        Singleton<DCManager>.Instance.HitPayForEnergy();
                        Singleton<PaymentManager>.Instance.RequestPayment(PurchaseHelper.EnergyRecoverPurchaseKey(), (identifier, message) =>
                        {
                            if (message == "Success")
                            {
                                // The purchase is recorded before the window closes and before
                                // chargeComplete runs.
                                Singleton<DCManager>.Instance.BuyEnergy();
                                //购买成功
                                if (autoClose)
                                    window.Close();
                                chargeComplete();
                            }
                            else if (message == "Error")
                            {
                                //失败
                            }
                            else if (message == "IapConfigSuccess")
                            {
                                //配置文件成功
                            }
                        });
                        break;
                    // Button 2 cancels. With autoClose false, the caller must close the window
                    // itself in every branch.
                    case 2:
                        if (autoClose)
                            window.Close();
                        if (cancelCallback != null)
                        {
                            cancelCallback();
                        }
                        break;
                    default:
                        break;
                }
            };
            return window;
        }

        public static OkWindow PopShareWindow(ShareImageType type, System.Action<GameObject> shareClickCallback,
            System.Action closeCallback = null, string msg = "")
        {
            OkWindow window = Singleton<UIManager>.Instance.PopWindow(UIWindow.Share) as OkWindow;
            // Containers 0 to 4 are, in order: the root passed to the share callback, the images
            // shown for chapter, level and character shares, and the holder of the coat pictures.
            GameObject shareImg = window.containers[0];
            GameObject winImg = window.containers[1];
            GameObject charImg = window.containers[2];
            GameObject coatImg = window.containers[3];
            InputField input = window.inputs[0];
            Text placeHolderTxt = input.placeholder as Text;
            string replaceWord = HESingleton<Localizatron>.Instance.Translate("share_replace_word");
            window.okBtn.interactable = true;
            window.okBtnOnClick = () =>
            {
                // Disabled after the first press so one pop shares at most once. It is enabled
                // again only at the next pop.
                window.okBtn.interactable = false;
                if (input.text == string.Empty)
                {
                    // The placeholder is a translated prefix followed by replaceWord, so removing
                    // every replaceWord leaves the prefix. The placeholder "P"+"R" gives the input
                    // "P".
                    input.text = placeHolderTxt.text.Replace(replaceWord, string.Empty);
                }
                shareClickCallback(shareImg);
            };
            window.onClose = () =>
            {
                if (closeCallback != null)
                {
                    closeCallback();
                }
            };
            switch (type)
            {
                case ShareImageType.LevelComplete:
                    charImg.SetActive(true);
                    winImg.SetActive(false);
                    coatImg.SetActive(false);
                    int chapterId;
                    int levelIndex;
                    
                    Text levelTxt = window.texts[0];
                    placeHolderTxt.text = HESingleton<Localizatron>.Instance.Translate("share_level_word") + replaceWord;
                    

                    // If the lookup fails, the level text keeps whatever it held before. On
                    // success it reads chapter-level, for example "2-5".
                    if(Singleton<GameManager>.Instance.TryChapterIdByLevelIndex(Singleton<GameManager>.Instance.curLvIndex, out chapterId, out levelIndex))
                        levelTxt.text = chapterId + "-" + levelIndex;
                    break;
                case ShareImageType.ChapterComplete:
                    charImg.SetActive(false);
                    winImg.SetActive(true);
                    coatImg.SetActive(false);
                    Text chapTxt = window.texts[1];
                    placeHolderTxt.text = HESingleton<Localizatron>.Instance.Translate("share_chap_word") + replaceWord;
                   
                    
                    if(Singleton<GameManager>.Instance.TryChapterIdByLevelIndex(Singleton<GameManager>.Instance.curLvIndex, out chapterId, out levelIndex))
                        chapTxt.text = HESingleton<Localizatron>.Instance.Translate("share_chap_desc_" + chapterId);
                    break;
                case ShareImageType.Character:
                    charImg.SetActive(false);
                    winImg.SetActive(false);
                    coatImg.SetActive(true);
                    placeHolderTxt.text = HESingleton<Localizatron>.Instance.Translate("share_char_word") + replaceWord;
                    // An empty msg uses the player's own character. Otherwise msg must be a whole
                    // number, because int.Parse throws on anything else.
                    int characterId = string.IsNullOrEmpty(msg) ? Singleton<GameManager>.Instance.playerData.characterId : int.Parse(msg);
                    CoatData coatData = Singleton<CharacterManager>.Instance.CoatDataByCharacterId(characterId, false);
                    Text coatTxt = window.texts[2];
                    GameObject coatPic = window.containers[4];
                    Transform coatPicTrans = coatPic.GetComponent<Transform>();
                    for (int i = 0; i < coatPicTrans.childCount; i++)
                    {
                        Transform child = coatPicTrans.GetChild(i);
                        GameObject childObj = child.gameObject;
                        Image image = childObj.GetComponent<Image>();
                        // Only the picture whose sprite matches the coat icon is shown. If none
                        // matches, all are hidden and the coat text is left unchanged.
                        if (image.sprite == coatData.icon)
                        {
                            childObj.SetActive(true);
                            coatTxt.text = HESingleton<Localizatron>.Instance.Translate(coatData.shareDescKey);
                        }
                        else
                        {
                            childObj.SetActive(false);
                        }
                    }
                    break;
                default:
                    break;
            }
            return window;
        }

        public static OkWindow PopChapterPassedWindow(System.Action windowClosed = null)
        {
            // FindWindow is used instead of PopWindow, so the window is opened here only in the
            // non-Chinese branch. The result can be null or unopened.
            OkWindow window = Singleton<UIManager>.Instance.FindWindow(UIWindow.ChapterPassed) as OkWindow;
            if (Language.GetLocalizationLangCode() == LanguageCode.zh_CN)
            {
                Singleton<DCManager>.Instance.HitShareInCongratulation();
                //Share
                Singleton<ShareManager>.Instance.ShareImage(ShareImageType.ChapterComplete, null,
                    string.Empty, () =>
                    {
                        if (windowClosed != null)
                        {
                            windowClosed();
                        }
                    });
            }
            else
            {
                if (window != null)
                {
                    window.Open();
                    // The callbacks are set after Open; they take effect because OkWindow binds
                    // its buttons later, in OnInComplete.
                    window.okBtnOnClick = () =>
                    {
                    Singleton<DCManager>.Instance.HitShareInCongratulation();
                        Singleton<ShareManager>.Instance.ShareImage(ShareImageType.ChapterComplete,
                            (success) => { window.Close(); },
                            string.Empty, null);
                    };
                    window.cancelBtnOnClick = () => { window.Close(); };
                    window.onClose = () =>
                    {
                        Singleton<ShareManager>.Instance.CancelShareCompleteListen();
                        if (windowClosed != null)
                        {
                            windowClosed();
                        }
                    };
                    Singleton<SoundManager>.Instance.PlaySound(SoundType.ChapterComplete);
                }
            }
            return window;
        }

        public static OkWindow PopCompleteGameWindow(System.Action windowClosed = null)
        {
            OkWindow window = Singleton<UIManager>.Instance.PopWindow(UIWindow.CompleteGame) as OkWindow;
            // Setting okBtnOnClick replaces the default close, so OK here follows the main page
            // and leaves the window open.
            window.okBtnOnClick = delegate { 
                Singleton<DCManager>.Instance.HitFollowInEnd();
                Singleton<ShareManager>.Instance.FollowMainPage(null);  
            };
            window.onClose = delegate
            {
                if (windowClosed != null)
                {
                    windowClosed();
                }
            };
            return window;
        }
        
        /// <summary>
        /// Rate popup: button 0 opens the store page, 1 gives advice, 2 is not now; each closes it.
        /// </summary>
        public static MultiBtnWindow PopRateWindow()
        {
            MultiBtnWindow popWin = Singleton<UIManager>.Instance.PopWindow(UIWindow.Rate) as MultiBtnWindow;
            popWin.multiBtnOnClick = ((index) =>
            {
                switch (index)
                {
                    case 0:
                        Singleton<DCManager>.Instance.HitNoProblemInRate();
                        Application.OpenURL(ShareManager.StorePageUrl);
                        break;
                    case 1:
                        Singleton<DCManager>.Instance.HitGiveAdviseInRate();
                        break;
                    case 2:
                        Singleton<DCManager>.Instance.HitNotNowInRate();
                        break;
                }
                // Closes after any index, including ones not listed in the switch.
                popWin.Close();
            });
            return popWin;
        }
    }
}
