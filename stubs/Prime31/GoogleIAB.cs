// Stand-in for Prime31's Google in-app billing plug-in. There is no store here: a purchase that is asked
// for is recorded, printed and answered unpaid (purchaseFailedEvent). Only a test's own call
// (GoogleIABManager.raise_purchaseSucceeded, visible to the test assembly alone) raises a success.
// Written from the game's calls; not the plug-in's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public class GooglePurchase
{
	public string productId;

	public override string ToString() { return "<GooglePurchase> productId: " + productId; }
}

public class GoogleSkuInfo { }

public static class GoogleIAB
{
	static bool s_setup;
	/// <summary>The product of the last purchase asked for.</summary>
	public static string m_currentpurchase_item;

	public static void init(string publicKey)
	{
		s_setup = true;
		Engine.Print("billing set up");
	}

	public static void purchaseProduct(string sku)
	{
		m_currentpurchase_item = sku;
		Engine.Print("purchase asked for " + sku);
		GoogleIABManager.raise_purchaseFailed(s_setup ? "unpaid: no store on this machine" : "billing not set up");
	}

	public static void consumeProduct(string sku)
	{
		Engine.Print("purchase consumed " + sku);
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void raise_purchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }

	/// <summary>For tests only: the store's answer that a purchase was paid.</summary>
	internal static void raise_purchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj) { Engine.Print(obj?.ToString()); }
	}
}
