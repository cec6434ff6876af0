using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using FensaTra;

namespace DorviNex
{
    public class PromotionManager : Singleton<PromotionManager>
    {
        public void GetAppConfig(Action<string, string, string, Texture2D> callback)
        {
            this._configCallback = callback;
            StartCoroutine(LoadRemoteConfig());
        }
        private System.Action<string, string, string, Texture2D> _configCallback;



        private IEnumerator LoadRemoteConfig()
        {
            string lan = "en-US";
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
            {
                lan = "zh-CN";
            }else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                lan = "zh-TW";
            }
            string platform = "ios";
#if UNITY_ANDROID
            platform = "android";
#endif
            WWW www = new WWW("http://shpromotion.pelrarex.com/promotion.php?bundleId=com.beltedor.dorvinex_"+lan+"&platform="+platform);

            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("LoadRemoteConfig--->download failed");
                this._configCallback("failed",null, null,null);
                yield break;
            }
            if (www.text.Trim().Length <= 0)
            {
                this._configCallback("failed", null, null, null);
                yield break;
            }
            Hashtable data = MiniJSON.jsonDecode(www.text) as Hashtable;
            if (data == null)
            {
                this._configCallback("failed", null, null, null);
                yield break;
            }
            string linkUrl = data["LinkUrl"] as string;
            string imageUrl = data["ImageUrl"] as string;
            string bundleId = data["bundleId"] as string;


            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(imageUrl));

            string fileMD5 = string.Empty;
            foreach (byte b in hash)
            {
                fileMD5 += Convert.ToString(b, 16);
            }

            //获取文件名称
            string imageName = fileMD5;
            string filePath = Path.Combine(Application.persistentDataPath, imageName + ".png");
            Debug.Log("LoadRemoteConfig--->filePath is" + filePath);
            Debug.Log("LoadRemoteConfig--->linkUrl is " + linkUrl + " imageUrl is " + imageUrl + " bundleId is " + bundleId);
            if (File.Exists(filePath))
            {
                Debug.Log("LoadRemoteConfig--->System.IO.File.Exists ");
                byte[] fileData = File.ReadAllBytes(filePath);
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(fileData);
                this._configCallback("success", bundleId, linkUrl, texture);
                yield break;
            }
            StartCoroutine(LoadRemoteImage(imageUrl, bundleId, linkUrl, filePath));
        }

        private IEnumerator LoadRemoteImage(string imageUrl, string bundleId, string linkUrl, string filePath)
        {
            Debug.Log("LoadRemoteImage--->begin download");
            WWW www = new WWW(imageUrl);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("LoadRemoteImage--->download failed");
                this._configCallback("failed", null, null, null);
                yield break;
            }
            Texture2D texture = www.texture;
            byte[] pngData = texture.EncodeToPNG();
            System.IO.File.WriteAllBytes(filePath, pngData);
            this._configCallback("success", bundleId, linkUrl, texture);
        }
    }
}
