// Stand-in for the publisher's HE game library: HEGspKit, its analytics and billing kit.
// Analytics events are recorded; billing always answers unpaid.
public static class HEGspKit
{
	// Host-facing too: the billing result handler (the game sets it; tests may set their own).
	public static HEGameLibEventHandle PaymentComplete;

	static HEGspKit()
	{
		ServiceLog.Resetting += () => PaymentComplete = null;
	}

	public static void InitGspKitModel()
	{
		ServiceLog.Add("analytics", "init");
	}

	public static void DC5(int value)
	{
		ServiceLog.Add("analytics", "DC5 " + value);
	}

	public static void DC101(string category, string eventName, string json)
	{
		ServiceLog.Add("analytics", "DC101 " + category + "/" + eventName + " " + json);
	}

	public static void RequestPayment(string productId)
	{
		ServiceLog.Add("payment", "request " + productId + " -> Error");
		Answer(productId + ",Error");
	}

	public static void RestoreIAP()
	{
		// Nothing was bought: no product, status Error.
		ServiceLog.Add("payment", "restore -> nothing");
		Answer(",Error");
	}

	static void Answer(string message)
	{
		if (PaymentComplete != null) PaymentComplete(null, new HEGameLibEventArgs(message));
	}
}
