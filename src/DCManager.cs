using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends each tracked player action as one DC101 call with a category, an event name and a JSON
/// object of string attributes. All values are converted to strings before serialisation, so
/// numbers arrive as JSON strings.
/// </summary>
public class DCManager : FensaTra.Singleton<DCManager> {
	static readonly bool ENABLE_LOG = false;

	public void InitDCModel()
	{
		HEGspKit.DC5(2);
	}

	public void LevelEnter(string levelName)
	{
		// A fresh map per call keeps attributes from one event out of the next, e.g. levelName
		// from LevelEnter never leaks into a share event.
		Dictionary<string, string> ui = CreateAttrDic();
		ui["levelName"] = levelName;

		HEGspKit.DC101("level", "level_enter", MiniJsonExtensions.toJson(ui));
	}

	public void LevelClear(string levelName, int clearTime, int collectionNum, int starNum, int reviveNum)
	{
		Dictionary<string, string> ui = CreateAttrDic();
		ui["levelName"] = levelName;
		// The number is sent as its decimal text, so clearTime 95 goes out as "95" and not 95.
		ui["clearTime"] = clearTime.ToString();
		ui["itemNum"] = collectionNum.ToString();
		ui["starNum"] = starNum.ToString();
		ui["reviveNum"] = reviveNum.ToString();

		HEGspKit.DC101("level", "level_clear", MiniJsonExtensions.toJson(ui));
	}

	public void HitShareBtn(DorviNex.ShareImageType type)
	{
		Dictionary<string, string> ui = CreateAttrDic();
		// The enum name is sent rather than its numeric value, so renaming a ShareImageType member
		// changes the reported shareType.
		ui["shareType"] = type.ToString();
		HEGspKit.DC101("share", "hit_share", MiniJsonExtensions.toJson(ui));
	}

	public void HitFollowBtn()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("follow", "hit_follow", MiniJsonExtensions.toJson(ui));
	}

	public void HitFollowInEnd()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("follow", "hit_follow_in_end", MiniJsonExtensions.toJson(ui));
	}

	/// <summary>
	/// This method and the other Show* methods send nothing; only the matching Hit* methods report
	/// an event.
	/// </summary>
	public void ShowBannerAds()
	{
	}

	public void HitBannerAds()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_banner_ads", MiniJsonExtensions.toJson(ui));
	}

	public void ShowVideoAdsBtn()
	{
	}
		
	public void HitVideoAdsBtn()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_video_ads", MiniJsonExtensions.toJson(ui));
	}

	public void ShowInterstitial()
	{
	}

	public void HitInterstitialAds()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_interstitial_ads", MiniJsonExtensions.toJson(ui));
	}

	public void ShowPromotionAds()
	{
	}

	public void HitPromotionAds()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_promotion_ads", MiniJsonExtensions.toJson(ui));
	}

	public void HitSettingsBtn()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("set", "hit_set", MiniJsonExtensions.toJson(ui));
	}

	public void HitBeltedorMini()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("set", "hit_beltedormini", MiniJsonExtensions.toJson(ui));
	}

	public void HitFollowInStore()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		// This event goes under "avatar" and not "follow", so it counts apart from HitFollowBtn.
		HEGspKit.DC101("avatar", "hit_clothfollow", MiniJsonExtensions.toJson(ui));
	}

	public void GainAvatarByFollow()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("avatar", "gainavatar_by_follow", MiniJsonExtensions.toJson(ui));
	}

	public void BuyAvatar(int avatarId)
	{
		Dictionary<string, string> ui = CreateAttrDic();
		ui["avatarId"] = avatarId.ToString();
		HEGspKit.DC101("pay", "buy_avatar", MiniJsonExtensions.toJson(ui));
	}

	public void ShareAvatar(int avatarId)
	{
		Dictionary<string, string> ui = CreateAttrDic();
		ui["avatarId"] = avatarId.ToString();
		HEGspKit.DC101("avatar", "share_avatar", MiniJsonExtensions.toJson(ui));
	}

	public void HitUnlockAvatar(int avatarId)
	{
		Dictionary<string, string> ui = CreateAttrDic();
		ui["avatarId"] = avatarId.ToString();
		HEGspKit.DC101("avatar", "hit_unlock_avatar", MiniJsonExtensions.toJson(ui));
	}

	public void HitShareInHome()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("share", "hit_share_home", MiniJsonExtensions.toJson(ui));
	}

	public void HitAdPlusInEnergy()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("ads", "hit_ad_energy", MiniJsonExtensions.toJson(ui));
	}

	public void HitPayForEnergy()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		// Taps and completed purchases use different categories, "hit" here and "pay" in
		// BuyEnergy, so one energy purchase can produce one event of each.
		HEGspKit.DC101("hit", "hit_pay_for_energy", MiniJsonExtensions.toJson(ui));
	}

	public void BuyEnergy()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("pay", "pay_for_energy", MiniJsonExtensions.toJson(ui));
	}

	public void HitVedioRevive()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_vedio_revive", MiniJsonExtensions.toJson(ui));
	}

	public void HitUnlimitRevive()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		// The event name says heart while the method says revive; reports keep the name as written
		// here.
		HEGspKit.DC101("hit", "hit_unlimit_heart", MiniJsonExtensions.toJson(ui));
	}

	public void BuyUnlimitRevive()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("pay", "pay_unlimit_heart", MiniJsonExtensions.toJson(ui));
	}

	public void HitRateInSetting()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_rate_settingui", MiniJsonExtensions.toJson(ui));
	}

	public void HitWeiboInStaff()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_weibo_staff", MiniJsonExtensions.toJson(ui));
	}

	public void HitFacebookInStaff()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_facebook_staff", MiniJsonExtensions.toJson(ui));
	}

	public void HitTwitterInStaff()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_twitter_staff", MiniJsonExtensions.toJson(ui));
	}

	public void HitNoProblemInRate()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_noproblem_rate", MiniJsonExtensions.toJson(ui));
	}

	public void HitGiveAdviseInRate()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_give_advise_rate", MiniJsonExtensions.toJson(ui));
	}

	public void HitNotNowInRate()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_not_now_rate", MiniJsonExtensions.toJson(ui));
	}

	public void HitShareInCongratulation()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("share", "share_chapter_pass", MiniJsonExtensions.toJson(ui));
	}

	public void HitVedioRecorder()
	{
		Dictionary<string, string> ui = CreateAttrDic();
		HEGspKit.DC101("hit", "hit_vedio_recorder", MiniJsonExtensions.toJson(ui));
	}

	void LogDic(Dictionary<string, string> dic)
	{
		// ENABLE_LOG is a static readonly false, so this branch never runs unless the field is
		// changed. LogDic is not called by any method here.
		if (ENABLE_LOG) {			
			UnityEngine.Debug.Log("DCManager Log:" + MiniJsonExtensions.toJson(dic));
		}
	}

	/// <summary>
	/// Every event's attribute map starts here, so each payload always carries "version" from the
	/// current data version. A caller that sets ui["version"] afterwards overwrites it rather than
	/// adding a second key.
	/// </summary>
	Dictionary<string, string> CreateAttrDic(){
		Dictionary<string, string> ui = new Dictionary<string, string>();     
		// The indexer assignment replaces any existing key instead of throwing, which is why
		// callers can write into the map without checking for duplicates.
		ui["version"] = DorviNex.Const.CurrentDataVersion.ToString();

		return ui;
	}
}
