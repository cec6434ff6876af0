/*
 * Reports gameplay and UI events to HEGspKit, one analytics record per call. The Level, Hit, Buy,
 * Share and GainAvatar methods each do the same steps. They ask CreateAttrDic for a new
 * string-to-string map that already holds the data version, add any event-specific values as text,
 * and serialize the map with MiniJsonExtensions.toJson. They then pass the JSON to HEGspKit.DC101
 * along with a group string and an event name. No state survives between calls: every map is
 * built, sent and dropped inside one method. InitDCModel is the only method that calls
 * HEGspKit.DC5 instead of DC101.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Declares no instance fields, so one call never sees values left over from an earlier event.
/// </summary>
public class DCManager : FensaTra.Singleton<DCManager> {
	/// <summary>
	/// Compile-time switch read only by LogDic; while it is false, LogDic writes nothing.
	/// </summary>
	static readonly bool ENABLE_LOG = false;

	public void InitDCModel()
	{
		// The argument is a fixed literal, and nothing here records whether this has run, so
		// calling it again repeats the DC5 call.
		HEGspKit.DC5(2);
	}

	public void LevelEnter(string levelName)
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		// The indexer sets the key, so a name that is already present is replaced rather than
		// duplicated.
		attrs["levelName"] = levelName;

		// The first argument is a group shared by several events ("level" here, "ads" or "hit"
		// elsewhere). The second names the single event, so changing either string changes what
		// DC101 receives.
		HEGspKit.DC101("level", "level_enter", MiniJsonExtensions.toJson(attrs));
	}

	public void LevelClear(string levelName, int clearTime, int collectionNum, int starNum, int reviveNum)
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		attrs["levelName"] = levelName;
		// Numbers go in as ToString() text, so the JSON holds strings: a clearTime of 95 is sent
		// as "95", not 95.
		attrs["clearTime"] = clearTime.ToString();
		// The collectionNum parameter is reported under the key "itemNum", not under its own name.
		attrs["itemNum"] = collectionNum.ToString();
		attrs["starNum"] = starNum.ToString();
		attrs["reviveNum"] = reviveNum.ToString();

		HEGspKit.DC101("level", "level_clear", MiniJsonExtensions.toJson(attrs));
	}

	public void HitShareBtn(DorviNex.ShareImageType type)
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		// Enum ToString gives the member name, or the number as text for a value with no named
		// member.
		attrs["shareType"] = type.ToString();
		HEGspKit.DC101("share", "hit_share", MiniJsonExtensions.toJson(attrs));
	}

	public void HitFollowBtn()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("follow", "hit_follow", MiniJsonExtensions.toJson(attrs));
	}

	public void HitFollowInEnd()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("follow", "hit_follow_in_end", MiniJsonExtensions.toJson(attrs));
	}

	public void ShowBannerAds()
	{
	}

	public void HitBannerAds()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_banner_ads", MiniJsonExtensions.toJson(attrs));
	}

	public void ShowVideoAdsBtn()
	{
	}
		
	public void HitVideoAdsBtn()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_video_ads", MiniJsonExtensions.toJson(attrs));
	}

	public void ShowInterstitial()
	{
	}

	public void HitInterstitialAds()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_interstitial_ads", MiniJsonExtensions.toJson(attrs));
	}

	public void ShowPromotionAds()
	{
	}

	public void HitPromotionAds()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_promotion_ads", MiniJsonExtensions.toJson(attrs));
	}

	public void HitSettingsBtn()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("set", "hit_set", MiniJsonExtensions.toJson(attrs));
	}

	public void HitBeltedorMini()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("set", "hit_beltedormini", MiniJsonExtensions.toJson(attrs));
	}

	public void HitFollowInStore()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		// Logged in the "avatar" group, unlike HitFollowBtn and HitFollowInEnd, which use
		// "follow".
		HEGspKit.DC101("avatar", "hit_clothfollow", MiniJsonExtensions.toJson(attrs));
	}

	public void GainAvatarByFollow()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("avatar", "gainavatar_by_follow", MiniJsonExtensions.toJson(attrs));
	}

	public void BuyAvatar(int avatarId)
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		attrs["avatarId"] = avatarId.ToString();
		// Purchases go under "pay", as in BuyEnergy and BuyUnlimitRevive. The matching taps are
		// logged under "hit" or "avatar".
		HEGspKit.DC101("pay", "buy_avatar", MiniJsonExtensions.toJson(attrs));
	}

	public void ShareAvatar(int avatarId)
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		attrs["avatarId"] = avatarId.ToString();
		HEGspKit.DC101("avatar", "share_avatar", MiniJsonExtensions.toJson(attrs));
	}

	public void HitUnlockAvatar(int avatarId)
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		attrs["avatarId"] = avatarId.ToString();
		HEGspKit.DC101("avatar", "hit_unlock_avatar", MiniJsonExtensions.toJson(attrs));
	}

	public void HitShareInHome()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("share", "hit_share_home", MiniJsonExtensions.toJson(attrs));
	}

	public void HitAdPlusInEnergy()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_ad_energy", MiniJsonExtensions.toJson(attrs));
	}

	public void HitPayForEnergy()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		// The tap is logged under "hit"; the completed purchase in BuyEnergy is logged under "pay"
		// with a different event name.
		HEGspKit.DC101("hit", "hit_pay_for_energy", MiniJsonExtensions.toJson(attrs));
	}

	public void BuyEnergy()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("pay", "pay_for_energy", MiniJsonExtensions.toJson(attrs));
	}

	public void HitVideoRevive()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_vedio_revive", MiniJsonExtensions.toJson(attrs));
	}

	public void HitUnlimitRevive()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_unlimit_heart", MiniJsonExtensions.toJson(attrs));
	}

	public void BuyUnlimitRevive()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("pay", "pay_unlimit_heart", MiniJsonExtensions.toJson(attrs));
	}

	public void HitRateInSetting()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_rate_settingui", MiniJsonExtensions.toJson(attrs));
	}

	public void HitWeiboInStaff()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_weibo_staff", MiniJsonExtensions.toJson(attrs));
	}

	public void HitFacebookInStaff()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_facebook_staff", MiniJsonExtensions.toJson(attrs));
	}

	public void HitTwitterInStaff()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_twitter_staff", MiniJsonExtensions.toJson(attrs));
	}

	public void HitNoProblemInRate()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_noproblem_rate", MiniJsonExtensions.toJson(attrs));
	}

	public void HitGiveAdviseInRate()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_give_advise_rate", MiniJsonExtensions.toJson(attrs));
	}

	public void HitNotNowInRate()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_not_now_rate", MiniJsonExtensions.toJson(attrs));
	}

	public void HitShareInCongratulation()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("share", "share_chapter_pass", MiniJsonExtensions.toJson(attrs));
	}

	public void HitVideoRecorder()
	{
		Dictionary<string, string> attrs = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_vedio_recorder", MiniJsonExtensions.toJson(attrs));
	}

	void LogDic(Dictionary<string, string> dic)
	{
		// ENABLE_LOG is static readonly rather than const, so this test runs on each call. Setting
		// it to true prints every map passed in as JSON.
		if (ENABLE_LOG) {			
			UnityEngine.Debug.Log("DCManager Log:" + MiniJsonExtensions.toJson(dic));
		}
	}

	/// <summary>
	/// Every event's attribute map starts here, so each payload always carries "version" from the
	/// current data version. A caller that sets attrs["version"] afterwards overwrites it rather than
	/// adding a second key.
	/// </summary>
	Dictionary<string, string> CreateAttrDic(){
		Dictionary<string, string> attrs = new Dictionary<string, string>();     
		// The map starts with exactly this one key, holding the constant's ToString() text.
		attrs["version"] = DorviNex.Const.CurrentDataVersion.ToString();

		return attrs;
	}
}
