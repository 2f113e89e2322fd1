using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bank's way to the phone's store: lists the bank's products, buys and consumes them.
/// The store's product ids are the bank library's identifiers.
/// </summary>
public class BankManager
{
	public enum productRetrieveResults
	{
		connection_problems,
		cant_purchase,
		success
	}

	public enum productPurchaseResults
	{
		success,
		canceled,
		failed
	}

	private static BankManager _instance;

	public static BankManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new BankManager();
			return _instance;
		}
	}

	private bool connected;

	// The products the store listed last, by name.
	private Dictionary<string, Product> products = new Dictionary<string, Product>();

	private BankManager()
	{
	}

	/// <summary>
	/// Connects to the store.
	/// </summary>
	public void Init()
	{
		BillingService.Connect(ok =>
		{
			connected = ok;
			if (!ok)
				Debug.Log("BankManager: the store is not there");
		});
	}

	private bool CanReachStore()
	{
		return connected && InternetHelper.Available();
	}

	/// <summary>
	/// Asks the store for the products of these ids.
	/// </summary>
	public void GetProducts(Action<productRetrieveResults, List<Product>> callback, string[] ids)
	{
		if (!CanReachStore())
		{
			callback(productRetrieveResults.connection_problems, new List<Product>());
			return;
		}
		BillingService.QueryProducts(ids, (ok, listed) =>
		{
			if (!ok)
			{
				callback(productRetrieveResults.cant_purchase, new List<Product>());
				return;
			}
			var result = new List<Product>();
			foreach (var p in listed)
			{
				var product = new Product(p.id, p.title, p.price);
				products[product.name] = product;
				result.Add(product);
			}
			callback(productRetrieveResults.success, result);
		});
	}

	/// <summary>
	/// The bank library identifier of the store product of this name.
	/// </summary>
	public string GetProductName(string name)
	{
		Product product;
		if (name != null && products.TryGetValue(name, out product))
			return product.id;
		return name;
	}

	/// <summary>
	/// Buys the product; the callback gets the answer and the product's identifier.
	/// </summary>
	public void Purchase(Action<productPurchaseResults, string> callback, string id)
	{
		if (!CanReachStore())
		{
			callback(productPurchaseResults.failed, id);
			return;
		}
		BillingService.Purchase(id, result =>
		{
			callback(result == BillingPurchaseResult.Paid ? productPurchaseResults.success : productPurchaseResults.canceled, id);
		});
	}

	/// <summary>
	/// Consumes a bought product so that it can be bought again.
	/// </summary>
	public void Consume(string id, Action<productPurchaseResults, string> callback = null)
	{
		if (!CanReachStore())
		{
			if (callback != null)
				callback(productPurchaseResults.failed, id);
			return;
		}
		BillingService.Consume(id, ok =>
		{
			if (callback != null)
				callback(ok ? productPurchaseResults.success : productPurchaseResults.failed, id);
		});
	}
}
