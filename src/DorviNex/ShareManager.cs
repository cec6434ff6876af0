/*
 * Shares images and opens the store page, reporting completion only after the app has lost and
 * then regained focus. When a completion callback is held, each entry point sets _socialStep to
 * Begin. OnApplicationFocus then advances it to AppLoseFocus and Complete, and Update fires the
 * stored callbacks and resets the step to StandBy. For Simplified Chinese, an in-game share window
 * is shown and its rendered content is saved as a JPG before sharing. Other languages use the
 * platform screenshot share.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using FensaTra;

namespace DorviNex
{
	public class ShareManager : Singleton<ShareManager>
	{
		/// <summary>
		/// SocialShareImageCoroutine reads pixels from this texture at its full width and height,
		/// so it must be assigned before a social share.
		/// </summary>
		public RenderTexture shareTexture;

        #region callback
        public delegate void ShareCallback(bool success);

        public delegate void FollowCallback(bool success);

        public delegate void ShareCloseCallback();

        private ShareCallback _shareCallback;

        private ShareCloseCallback _shareCloseCallback;

        private FollowCallback _followCallback;
        #endregion

        #region shareState
	    /// <summary>
	    /// Starts at StandBy. Complete is reached only by the sequence Begin, focus lost, focus
	    /// regained.
	    /// </summary>
	    private SocialSteps _socialStep;

	    private enum SocialSteps
	    {
		    StandBy = 0,
		    Begin = 1,
		    AppLoseFocus = 2,
            Complete = 6
	    }
	    #endregion

		#region sharePrefab
		private GameObject _imgContainer;
        private OkWindow _shareWindow;
        #endregion

	    #region API
	    /// <summary>
	    /// The share callback is stored for both paths. The close callback is kept only on the
	    /// zh_CN window path and is ignored on the system share path.
	    /// </summary>
	    public void ShareImage(ShareImageType type, ShareCallback completeCallback = null, string info = "", ShareCloseCallback closeCallback = null)
	    {
		    this._shareCallback = completeCallback;
            if (Language.GetLocalizationLangCode() == LanguageCode.zh_CN)
            {
                this._shareCloseCallback = closeCallback;
                ShareSocialImage(type, info);
            }
            else
            {
                this.SystemShareWithScreenshot(type, info);
            }
	    }

		public const string StorePageUrl = "https://play.google.com/store/apps/details?id=com.beltedor.dorvinex";

		/// <summary>
		/// Without a callback _socialStep is not armed, so returning to the app reports nothing.
		/// </summary>
		public void FollowMainPage(FollowCallback completeCallback = null)
	    {
		    this._followCallback = completeCallback;
		    if (this._followCallback != null)
		    {
			    this._socialStep = SocialSteps.Begin;
		    }
		    Application.OpenURL(StorePageUrl);
        }

	    /// <summary>
	    /// Drops the pending share callback so a later focus round trip reports nothing.
	    /// _socialStep itself is left unchanged.
	    /// </summary>
	    public void CancelShareCompleteListen()
	    {
		    _shareCallback = null;
	    }

	    public void CancelFollowCompleteListen()
	    {
		    _followCallback = null;
	    }
	    #endregion

        /// <summary>
        /// Runs every frame because the focus handler only marks Complete. Each callback is cleared
        /// after it fires, so it fires at most once, and always with true.
        /// </summary>
        void Update()
		{
            if (_socialStep == SocialSteps.Complete)
			{
				if (this._followCallback != null)
				{
                    this._followCallback(true);
					this._followCallback = null;
				}

				if (this._shareCallback != null)
				{
                    this._shareCallback(true);
					this._shareCallback = null;
				}
				this._socialStep = SocialSteps.StandBy;
			}
		}

		/// <summary>
		/// Example: Begin, then focus false gives AppLoseFocus, then focus true gives Complete. Any
		/// other focus event, including regaining focus while still at Begin, resets the step to
		/// StandBy.
		/// </summary>
		void OnApplicationFocus(bool focusState)
		{
			if (focusState == false)
			{
				if (this._socialStep == SocialSteps.Begin)
				{
					this._socialStep = SocialSteps.AppLoseFocus;
				}
				else
				{
					this._socialStep = SocialSteps.StandBy;
				}
			}
			else if (this._socialStep == SocialSteps.AppLoseFocus)
			{
				this._socialStep = SocialSteps.Complete;
			}
			else
			{
				this._socialStep = SocialSteps.StandBy;
			}
		    Debug.Log("OnApplicationFocus: " + focusState + ",_socialStep:"+ this._socialStep);
		}

	    /// <summary>
	    /// Records the button hit and arms focus tracking only when a share callback exists. It
	    /// then passes localized text and the store link to the platform screenshot share.
	    /// </summary>
	    private void SystemShareWithScreenshot(ShareImageType type,string info = "")
	    {
            DCManager.Instance.HitShareBtn(type);
	        if (this._shareCallback != null)
	        {
	            this._socialStep = SocialSteps.Begin;
	        }
	        string shareText = Localizatron.Instance.Translate("system_share_text");
	        HEPlatform.ShareWithScreenshot(shareText, StorePageUrl);

	    }

		private void ShareSocialImage(ShareImageType type, string info = "")
		{
            // The window passes its image container to this delegate. The clone is parented to the
            // share canvas and stretched to fill it with zero offsets, and then the capture
            // coroutine starts.
            _shareWindow = WindowUtil.PopShareWindow(type, delegate(GameObject imageContainer) {
                DCManager.Instance.HitShareBtn(type);
                if (this._shareCallback != null)
                {
                    this._socialStep = SocialSteps.Begin;
                }

                this._imgContainer = GameObject.Instantiate(imageContainer);

                var imgTransform = _imgContainer.GetComponent<RectTransform>();
                imgTransform.SetParent(UIManager.Instance.shareCanvas.transform);
                imgTransform.localScale = Vector3.one;

                imgTransform.offsetMin = new Vector2(0, 0);
                imgTransform.offsetMax = new Vector2(0, 0);
                imgTransform.localPosition = Vector3.one;

                StartCoroutine(SocialShareImageCoroutine());
            },
            this.OnShareClose,
            info);
		}
		/// <summary>
		/// If the window closes while _socialStep is not Begin, the share callback is dropped, so
		/// only a share that armed focus tracking can still report completion. The close callback
		/// runs once and is then cleared.
		/// </summary>
		private void OnShareClose()
		{
		    if (this._socialStep != SocialSteps.Begin)
		    {
		        CancelShareCompleteListen();
		    }
            if (this._shareCloseCallback != null)
            {
                this._shareCloseCallback();
                this._shareCloseCallback = null;
            }
            
		}

	    private IEnumerator SocialShareImageCoroutine()
	    {
			// Waits three frames so the cloned container can render before its pixels are read.
			int i = 0;
			while(i < 3)
			{
				yield return new WaitForEndOfFrame();
				i++;
			}

	        // ReadPixels copies from the active render texture, so shareTexture has to be made
	        // active first.
	        RenderTexture.active = this.shareTexture;

	        Texture2D image = new Texture2D(this.shareTexture.width, this.shareTexture.height, TextureFormat.ARGB32, false);
	        image.ReadPixels(new Rect(0, 0, this.shareTexture.width, this.shareTexture.height), 0, 0);
	        image.Apply();

            // The pixels are already copied into image, so the clone and the window can be torn
            // down before encoding.
            Destroy(this._imgContainer);
            this._shareWindow.Close();
            this._shareWindow = null;

			yield return new WaitForEndOfFrame();

	        byte[] bytes = image.EncodeToJPG();
	        Destroy(image);

	        // Because the file name is fixed, each share overwrites the previous Screenshot.jpg.
	        string filename = Path.Combine(Application.persistentDataPath, "Screenshot.jpg");
	        Debug.Log("screenshotPath:" + filename);
	        
	        File.WriteAllBytes(filename, bytes);

	        StartCoroutine(ScreenShotShare(filename));
	    }

		private IEnumerator ScreenShotShare(string imagePath)
	    {
	        // Waits one second before handing the saved file and localized text to the platform
	        // share.
	        yield return new WaitForSeconds(1f);
	        string shareText = Localizatron.Instance.Translate("system_share_text");
	        HEPlatform.Share( shareText, imagePath, StorePageUrl);
	    }
	}
}
