// Stand-in for the phone's app store billing service (the store's in-app purchase API, as
// BankManager calls it): a store that lists the products it is asked for and takes no money.
// Every purchase comes back unpaid (cancelled, as when the buyer closes the payment sheet);
// only a test's own call to PayNextPurchase makes the next one come back paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingService
{
	/// <summary>
	/// The price every listed product is shown at.
	/// </summary>
	public const string PRICE = "0.99";

	static bool payNextPurchase;

	/// <summary>
	/// Connects to the store; the answer comes to onConnected (true: the store is there).
	/// </summary>
	public static void Connect(Action<bool> onConnected)
	{
		Debug.Log("Billing: connected to the store stand-in, no purchase is ever paid here");
		if (onConnected != null)
			onConnected(true);
	}

	/// <summary>
	/// Lists the products asked for: each id with a title made from it and PRICE. The store has no
	/// catalogue of its own. onQueried gets whether the store answered, and the products.
	/// </summary>
	public static void QueryProducts(string[] ids, Action<bool, List<BillingProduct>> onQueried)
	{
		var products = new List<BillingProduct>();
		if (ids != null)
		{
			foreach (var id in ids)
			{
				if (string.IsNullOrEmpty(id))
					continue;
				products.Add(new BillingProduct(id, TitleOf(id), PRICE));
			}
		}
		if (onQueried != null)
			onQueried(true, products);
	}

	/// <summary>
	/// Asks the buyer to pay for the product. The answer is Canceled: nobody pays here, unless a
	/// test called PayNextPurchase just before.
	/// </summary>
	public static void Purchase(string id, Action<BillingPurchaseResult> onPurchased)
	{
		var result = BillingPurchaseResult.Canceled;
		if (payNextPurchase)
		{
			payNextPurchase = false;
			result = BillingPurchaseResult.Paid;
		}
		Debug.Log("Billing: purchase of " + id + " answered " + result);
		if (onPurchased != null)
			onPurchased(result);
	}

	/// <summary>
	/// Consumes a bought product so that it can be bought again; always done.
	/// </summary>
	public static void Consume(string id, Action<bool> onConsumed)
	{
		if (onConsumed != null)
			onConsumed(true);
	}

	/// <summary>
	/// For tests only: the next purchase (one) is answered Paid. Nothing in the game or the host
	/// calls it.
	/// </summary>
	public static void PayNextPurchase()
	{
		payNextPurchase = true;
	}

	/// <summary>
	/// "bowpack_1" gives "Bowpack 1".
	/// </summary>
	static string TitleOf(string id)
	{
		var title = id.Replace('_', ' ').Trim();
		if (title.Length == 0)
			return id;
		return char.ToUpperInvariant(title[0]) + title.Substring(1);
	}
}
