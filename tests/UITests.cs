// UIManager's Back handling and WindowUtil's answers to the store.
using System.Collections.Generic;
using DorviNex;
using FensaTra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A screen with no behaviour of its own, standing for any panel other than home.
/// </summary>
public class PlainPanel : UIBase
{
}

public class UITests : TestBase
{
	static GameObject[] Windows()
	{
		return new[]
		{
			WindowPrefab<OkWindow>(UIWindow.Rate, w => w.closeWhenBackTapped = false),
			WindowPrefab<OkWindow>(UIWindow.Payment),
			WindowPrefab<OkWindow>(UIWindow.Share),
			UIPrefab<LoadingWindow>("Loading", w => w.windowType = UIWindow.Loading, "LoadingOut"),
		};
	}

	static UIManager Menus()
	{
		Game(Levels(1));
		UIManager ui = null;
		Engine.LoadScene(() => ui = BuildUI(Windows(), HomePrefab(), UIPrefab<PlainPanel>("Plain")));
		return ui;
	}

	static bool Shown<T>(UIManager ui) where T : UIBase
	{
		return ui.IsUIInStage<T>();
	}

	[Fact]
	public void BackClosesEveryClosableWindowWhenTheTopOneIsClosable()
	{
		UIManager ui = Menus();
		bool paymentClosed = false;
		WindowBase rate = ui.PopWindow(UIWindow.Rate);
		WindowBase payment = ui.PopWindow(UIWindow.Payment);
		payment.onClose = () => paymentClosed = true;
		WindowBase share = ui.PopWindow(UIWindow.Share);
		// Share is already open, so a second pop of it returns null.
		Assert.Null(ui.PopWindow(UIWindow.Share));
		// The top window, Share, can close on Back, so every closable window closes, calling
		// payment's onClose, and Rate stays open.
		ui.OnBackTap();
		Assert.False(payment.gameObject.activeSelf || share.gameObject.activeSelf);
		Assert.True(paymentClosed);
		Assert.True(rate.gameObject.activeSelf);
	}

	[Fact]
	public void BackIsIgnoredWhileLoading()
	{
		UIManager ui = Menus();
		WindowBase payment = ui.PopWindow(UIWindow.Payment);
		WindowBase loading = ui.PopWindow(UIWindow.Loading);
		// With Loading on top, Back does nothing at all.
		ui.OnBackTap();
		Assert.True(loading.gameObject.activeSelf);
		Assert.True(payment.gameObject.activeSelf);
	}

	[Fact]
	public void BackOnAnotherScreenReturnsHomeOnlyWhileWaitingForStart()
	{
		UIManager ui = Menus();
		ui.Open<PlainPanel>();
		// Outside WAITING_FOR_START, Back from another screen is ignored.
		SceneBuilder.Set(GameManager.Instance, "_gameStatus", GameStatusType.GAME_OVER);
		ui.OnBackTap();
		Assert.True(Shown<PlainPanel>(ui));
		Assert.False(Shown<HomeUI>(ui));

		SceneBuilder.Set(GameManager.Instance, "_gameStatus", GameStatusType.WAITING_FOR_START);
		ui.OnBackTap();
		Assert.False(Shown<PlainPanel>(ui));
		Assert.True(Shown<HomeUI>(ui));
		Assert.Null(HEPlatform.OpenDialog);

		// On home it asks; cancelling leaves the game running.
		ui.OnBackTap();
		// Answer 1 cancels here: the game keeps running and home stays up.
		HEPlatform.AnswerDialog(1);
		Assert.False(Engine.Quit);
		Assert.True(Shown<HomeUI>(ui));
	}

	static UIManager Store(params GameObject[] windows)
	{
		// Only its player data is needed here; disabled, it skips its start-up.
		Game(Levels(1)).enabled = false;
		UIManager ui = null;
		Engine.LoadScene(() =>
		{
			ui = BuildUI(windows);
			// A PaymentManager in the scene handles the store requests the windows make, and the
			// frame after loading lets it start.
			new GameObject("Payment").AddComponent<PaymentManager>();
		});
		Frames(1);
		return ui;
	}

	// WindowUtil is internal to the game assembly.
	static T Util<T>(string method, params object[] args)
	{
		// GetMethod(string) finds only a public method and throws if the name is overloaded; a
		// static method is invoked with a null target.
		return (T)typeof(GameManager).Assembly.GetType("DorviNex.WindowUtil").GetMethod(method).Invoke(null, args);
	}

	static void Answer(string message)
	{
		// The message is id and result joined by a comma, as the store reports it.
		HEGspKit.PaymentComplete(null, new HEGameLibEventArgs(message));
	}

	[Fact]
	public void BuyGameWindowClosesOnlyWhenThePaymentSucceeds()
	{
		UIManager ui = Store(WindowPrefab<OkWindow>(UIWindow.Payment, w =>
		{
			GameObject ok = new GameObject("Ok");
			ok.transform.SetParent(w.transform);
			w.okBtn = ok.AddComponent<Button>();
		}));
		List<string> calls = new List<string>();
		Util<object>("PopBuyGameWindow", (System.Action)(() => calls.Add("paid")), (System.Action)(() => calls.Add("failed")));
		OkWindow window = (OkWindow)ui.FindWindow(UIWindow.Payment);
		Assert.True(window.gameObject.activeSelf);
		// Without an in animation the button is bound a frame after the window opens.
		Frames(1);
		// Pressing OK reports failed at once, matching the immediate Error a request gets.
		window.okBtn.onClick.Invoke();
		Assert.Equal(new[] { "failed" }, calls);
		// IapConfigSuccess is not Success, so the window stays open.
		Answer(PurchaseHelper.RemoveAdsPurchaseKey() + ",IapConfigSuccess");
		Assert.True(window.gameObject.activeSelf);
		Answer(PurchaseHelper.RemoveAdsPurchaseKey() + ",Success");
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(new[] { "failed", "paid" }, calls);
	}

	static GameObject EnergyWindowPrefab()
	{
		return WindowPrefab<MultiBtnWindow>(UIWindow.EnergyCharge, w =>
		{
			// Text 0 shows the energy count and text 1 the time to full; button 1 is the paid
			// charge.
			w.buttonList = new List<Button>();
			w.textList = new List<Text>();
			for (int i = 0; i < 2; i++)
			{
				GameObject text = new GameObject("Text" + i);
				text.transform.SetParent(w.transform);
				w.textList.Add(text.AddComponent<Text>());
				GameObject button = new GameObject("Button" + i);
				button.transform.SetParent(w.transform);
				w.buttonList.Add(button.AddComponent<Button>());
			}
		});
	}

	[Fact]
	public void EnergyWindowShowsEnergyAndClosesOnAPaidCharge()
	{
		UIManager ui = Store(EnergyWindowPrefab());
		GameManager.Instance.playerData.energy = 3;
		List<string> calls = new List<string>();
		MultiBtnWindow window = Util<MultiBtnWindow>("PopEnergyChargeWindow", (System.Action)(() => calls.Add("movie")), (System.Action)(() => calls.Add("charged")),
			(System.Action)(() => calls.Add("cancel")), true);
		// Energy 3 of 10 leaves seven units, 7 × 300 s = 2100 s = 35:00, which reads 35 or, once a
		// second has passed, 34 minutes.
		Assert.Equal("3/10", window.textList[0].text);
		Assert.Matches("^3[45]:[0-5][0-9]$", window.textList[1].text);
		// The press only logs the hit event; the window stays and no callback runs until the store
		// answers Success for the energy key.
		window.buttonList[1].onClick.Invoke();
		Assert.Single(Log("analytics: DC101 hit/hit_pay_for_energy"));
		Assert.True(window.gameObject.activeSelf);
		Assert.Empty(calls);
		Answer(PurchaseHelper.EnergyRecoverPurchaseKey() + ",Success");
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(new[] { "charged" }, calls);
		Assert.Single(Log("analytics: DC101 pay/pay_for_energy"));
		Frames(1);
		// A frame after closing, no Timer is left in the scene.
		Assert.Empty(Object.FindObjectsOfType<Timer>());
	}
}
