// PurchaseHelper, PaymentManager's result split, Language, DCManager's event JSON and AtomHelper's
// area checks.
using System.Collections.Generic;
using System.Linq;
using DorviNex;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ServicesTests : TestBase
{
	/// <summary>
	/// Coats that have a product key; 30009 has none, as checked below.
	/// </summary>
	static readonly int[] CoatIds = { 30001, 30002, 30003, 30004, 30005, 30006, 30007, 30008, 30010, 30011, 30012, 30013, 30014, 30015, 30016 };

	[Fact]
	public void EveryProductKeyRestoresWhatItSells()
	{
		PlayerData data = Game(Levels(1)).playerData;
		List<string> keys = CoatIds.Select(PurchaseHelper.PurchaseKeyByCoatId).ToList();
		keys.AddRange(new[] { 2, 3, 4 }.Select(PurchaseHelper.PurchaseKeyByChapterId));
		keys.Add(PurchaseHelper.RemoveAdsPurchaseKey());
		keys.Add(PurchaseHelper.EnergyRecoverPurchaseKey());
		Assert.DoesNotContain(null, keys);
		Assert.Equal(keys.Count, keys.Distinct().Count());
		foreach (int id in CoatIds)
		{
			Assert.True(PurchaseHelper.RestorePurchasedItem(PurchaseHelper.PurchaseKeyByCoatId(id)));
			Assert.True(data.HasAvatarBought(id));
		}
		// Coat restores leave isPurchased false; the remove-ads key sets isAdsRemoved and
		// isLiveUnlimit.
		Assert.False(data.isPurchased);
		PurchaseHelper.RestorePurchasedItem(PurchaseHelper.RemoveAdsPurchaseKey());
		Assert.True(data.isAdsRemoved && data.isLiveUnlimit);
		// No key exists for 30009, the default coat, chapter 1, which is open from the start, or
		// chapter 5.
		Assert.Null(PurchaseHelper.PurchaseKeyByCoatId(30009));
		Assert.Null(PurchaseHelper.PurchaseKeyByCoatId(Const.ItemId_Coat));
		Assert.Null(PurchaseHelper.PurchaseKeyByChapterId(1));
		Assert.Null(PurchaseHelper.PurchaseKeyByChapterId(5));
	}

	[Fact]
	public void RestoringAChapterUnlocksThePaidChaptersBelowIt()
	{
		PlayerData data = Game(Levels(1)).playerData;
		// Restoring chapter 3 opens chapters 2 and 3 together, but nothing above it.
		PurchaseHelper.RestorePurchasedItem(PurchaseHelper.PurchaseKeyByChapterId(3));
		Assert.True(data.HasChapterUnlocked(2));
		Assert.True(data.HasChapterUnlocked(3));
		Assert.False(data.HasChapterUnlocked(4));
	}

	[Fact]
	public void RestoringNothingOrAnUnknownKeyGrantsNothing()
	{
		PlayerData data = Game(Levels(1)).playerData;
		Assert.False(PurchaseHelper.RestorePurchasedItem(null));
		Assert.False(PurchaseHelper.RestorePurchasedItem(string.Empty));
		// The energy key and an upper-cased remove-ads key are both accepted, yet neither sets
		// isPurchased, opens a chapter or buys a coat.
		Assert.True(PurchaseHelper.RestorePurchasedItem(PurchaseHelper.EnergyRecoverPurchaseKey()));
		Assert.True(PurchaseHelper.RestorePurchasedItem(PurchaseHelper.RemoveAdsPurchaseKey().ToUpperInvariant()));
		Assert.False(data.isPurchased);
		Assert.False(data.HasChapterUnlocked(2));
		Assert.DoesNotContain(CoatIds, data.HasAvatarBought);
	}

	static PaymentManager Payment()
	{
		PaymentManager payment = null;
		// The component is made inside a loaded scene and one frame runs before it is returned, so
		// its first-frame set-up is done before requests are made.
		Engine.LoadScene(() => payment = new GameObject("Payment").AddComponent<PaymentManager>());
		Frames(1);
		return payment;
	}

	[Fact]
	public void PaymentResultIsSplitIntoIdAndMessage()
	{
		PaymentManager payment = Payment();
		List<string> answers = new List<string>();
		// The request answers at once with Error, before any completion arrives; the completion
		// text is split at commas, the first field taken as id and the second as message, and a
		// third field is dropped.
		payment.RequestPayment("mrpurchase01", (id, message) => answers.Add(id + "|" + message));
		HEGspKit.PaymentComplete(null, new HEGameLibEventArgs("mrpurchase01,Success,extra"));
		Assert.Equal(new[] { "mrpurchase01|Error", "mrpurchase01|Success" }, answers);
	}

	[Fact]
	public void ANewRequestTakesOverTheOneCallbackSlot()
	{
		PaymentManager payment = Payment();
		List<string> first = new List<string>(), second = new List<string>();
		// A restore started while a purchase is pending replaces its callback: the purchase gets
		// only its immediate Error, and the later Success goes to the restore, whose own immediate
		// Error has an empty id.
		payment.RequestPayment("v1_mrcharacter01", (id, message) => first.Add(id + "|" + message));
		payment.RestoreIAP((id, message) => second.Add(id + "|" + message));
		HEGspKit.PaymentComplete(null, new HEGameLibEventArgs("v1_mrcharacter01,Success"));
		Assert.Equal(new[] { "v1_mrcharacter01|Error" }, first);
		Assert.Equal(new[] { "|Error", "v1_mrcharacter01|Success" }, second);
	}

	[Fact]
	public void DeviceLanguagesMapToTheirLocaleCodes()
	{
		var expected = new Dictionary<SystemLanguage, string>
		{
			{ SystemLanguage.English, "en-US" }, { SystemLanguage.ChineseSimplified, "zh-CN" }, { SystemLanguage.Chinese, "zh-CN" },
			{ SystemLanguage.ChineseTraditional, "zh-TW" }, { SystemLanguage.Japanese, "ja-JP" }, { SystemLanguage.Korean, "ko-KR" },
			{ SystemLanguage.French, "fr-FR" }, { SystemLanguage.German, "de-DE" }, { SystemLanguage.Spanish, "es-ES" },
		};
		foreach (var pair in expected)
		{
			HEPlatform.DeviceLanguage = pair.Key;
			Assert.Equal(pair.Value, Language.GetLocalizationLang());
		}
		HEPlatform.DeviceLanguage = SystemLanguage.ChineseTraditional;
		Assert.Equal(LanguageCode.zh_TW, Language.GetLocalizationLangCode());
	}

	static Dictionary<string, string> Event(string categoryAndName)
	{
		// Entries are this prefix followed by a JSON object; Assert.Single fails if the event was
		// logged zero or several times.
		string prefix = "analytics: DC101 " + categoryAndName + " ";
		string entry = Assert.Single(ServiceLog.Entries, e => e.StartsWith(prefix));
		return JsonConvert.DeserializeObject<Dictionary<string, string>>(entry.Substring(prefix.Length));
	}

	[Fact]
	public void AnalyticsEventsSendStringAttributesWithTheDataVersion()
	{
		DCManager dc = new GameObject("DC").AddComponent<DCManager>();
		dc.InitDCModel();
		dc.LevelClear("LV_1_2", 95, 3, 2, 1);
		dc.BuyAvatar(30004);
		Assert.Contains("analytics: DC5 2", ServiceLog.Entries);
		// Numbers such as clearTime 95 arrive as strings, and a version attribute of 1 is added to
		// the event's own attributes.
		Assert.Equal(new Dictionary<string, string>
		{
			{ "version", "1" }, { "levelName", "LV_1_2" }, { "clearTime", "95" }, { "itemNum", "3" }, { "starNum", "2" }, { "reviveNum", "1" },
		}, Event("level/level_clear"));
		Assert.Equal(new Dictionary<string, string> { { "version", "1" }, { "avatarId", "30004" } }, Event("pay/buy_avatar"));
		Assert.Contains("\"clearTime\":\"95\"", Assert.Single(Log("analytics: DC101 level/level_clear")));
	}

	// root: a (0,0,0), group/{b (0,0,10), c (0,5,30)}, wall [treeEnd] (0,0,50) with a brick,
	// skip [ignore] with d, box with a 4x1x4 collider at (10,0,0).
	static GameObject AtomLevel()
	{
		GameObject root = new GameObject("root");
		GameObject group = Add("group", 0f, 0f, root), wall = Add("wall", 0f, 50f, root), skip = Add("skip", 0f, 60f, root);
		Add("a", 0f, 0f, root);
		Add("b", 0f, 10f, group);
		Add("c", 5f, 30f, group);
		Add("brick", 0f, 51f, wall);
		Add("d", 0f, 60f, skip);
		wall.AddComponent<AtomInfo>().treeEnd = true;
		skip.AddComponent<AtomInfo>().ignore = true;
		Add("box", 0f, 0f, root).AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
		// Add places objects at x 0, so the box is moved to x 10 afterwards; its 4-wide collider
		// then spans x 8 to 12 and z -2 to 2.
		GameObject.Find("box").transform.position = new Vector3(10f, 0f, 0f);
		return root;
	}

	static GameObject Add(string name, float y, float z, GameObject parent)
	{
		GameObject go = new GameObject(name);
		// The world position is set after parenting, so the given y and z are absolute, not
		// relative to the parent.
		go.transform.SetParent(parent.transform);
		go.transform.position = new Vector3(0f, y, z);
		return go;
	}

	static string Names(GameObject[] objects)
	{
		return string.Join(",", objects.Select(o => o.name));
	}

	[Fact]
	public void AtomIndexTakesLeavesAndHonoursAtomInfo()
	{
		GameObject root = AtomLevel();
		// With true the leaves come back deactivated: wall counts as a leaf because of treeEnd, so
		// brick is not listed and stays active, while ignore leaves out skip and d, and group is
		// not a leaf.
		GameObject[] leaves = AtomHelper.helper.ResetRootGameObject(root, true);
		Assert.Equal("a,b,box,c,wall", Names(leaves.OrderBy(o => o.name).ToArray()));
		Assert.All(leaves, leaf => Assert.False(leaf.activeSelf));
		Assert.True(root.transform.GetChild(1).GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void AreaCheckListsObjectsToHideFirstAndToShowLast()
	{
		GameObject root = AtomLevel();
		AtomHelper.helper.ResetRootGameObject(root);
		GameObject.Find("b").SetActive(false);
		GameObject.Find("c").SetActive(false);
		// x up to 8 touches the box's edge; y -1..1 leaves c (y 5) out.
		GameObject[] result = AtomHelper.helper.CheckArea(new Vector3(-1f, -1f, -3f), new Vector3(8f, 1f, 11f));
		Assert.Equal("wall,b", Names(result));
		UnityEngine.Object.DestroyImmediate(GameObject.Find("wall"));
		// With wall gone and x ending at 7.9, the box no longer touches the area and becomes the
		// object to hide.
		result = AtomHelper.helper.CheckArea(new Vector3(-1f, -1f, -3f), new Vector3(7.9f, 1f, 11f));
		Assert.Equal("box,b", Names(result));
	}

	[Fact]
	public void AreaCheckIgnoringYDecidesOnXAndZ()
	{
		GameObject root = AtomLevel();
		AtomHelper.helper.ResetRootGameObject(root, true);
		// Both y values are 100, far from every object, yet c at z 30 is found because only x and
		// z decide; it is the one deactivated leaf to show.
		GameObject[] result = AtomHelper.helper.CheckAreaIgnoreY(new Vector3(-1f, 100f, 25f), new Vector3(1f, 100f, 35f));
		Assert.Equal("c", Names(result));
	}

	[Fact]
	public void OriginPositionIsWhereTheObjectWasIndexed()
	{
		GameObject root = AtomLevel();
		AtomHelper.helper.ResetRootGameObject(root);
		GameObject b = GameObject.Find("b");
		b.transform.position = new Vector3(0f, -50f, 10f);
		// b is reported where it was when indexed, not where it was moved.
		Assert.Equal(new Vector3(0f, 0f, 10f), AtomHelper.helper.GetOriginPosition(b));
		GameObject other = new GameObject("other");
		other.transform.position = new Vector3(3f, 4f, 5f);
		// An object never indexed reports its current position, and null gives (0, -999, 0).
		Assert.Equal(new Vector3(3f, 4f, 5f), AtomHelper.helper.GetOriginPosition(other));
		Assert.Equal(new Vector3(0f, -999f, 0f), AtomHelper.helper.GetOriginPosition(null));
	}
}
