// Stand-in for the app store's billing service: nothing can be paid here, so every purchase
// answers unpaid through purchaseFailedEvent.
using System;
using UnityEngine;

public static class StoreBilling
{
	public static event Action<string> purchaseFailedEvent;

	public static void purchaseProduct(string productId)
	{
		Debug.Log("Billing: purchase of " + productId + " asked");
		if (purchaseFailedEvent != null)
			purchaseFailedEvent("unpaid: " + productId);
	}
}
