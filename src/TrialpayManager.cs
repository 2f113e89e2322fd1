/*
 * Manages a single TrialPay offer wall component and credits the currency earned through it.
 * OpenOfferWall opens the wall after a connection check. The TrialPay integration calls back
 * through Unity SendMessage into CallbackTrialPay, which polls the balance API. When a positive
 * balance appears, it confirms the balance with a checkout request and adds it to the user's
 * money.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALTETRA;
using PFExtensions;

using Newtonsoft.Json.Linq;

public class TrialpayManager : MonoBehaviour 
{
	private static TrialpayManager _instance;
	public static TrialpayManager instance
	{
		get
		{
			// When FindObjectOfType finds no instance, CreateInstance builds one; when it finds
			// one, CreateInstance does nothing.
			if (_instance == null)
			{
				_instance = FindObjectOfType<TrialpayManager>();
				CreateInstance();
			}
			return _instance;
		} 

	}

	#region MonoBehaviour
	void Awake() 
	{
		// Any extra copy destroys its own GameObject, so the existing instance stays the only one.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			_instance = this;
			Init();
		}
	}
	#endregion MonoBehaviour

	#region Private
	private ITrialpayIntegration trialPayIntegration;
	public int TPbalance;
	public string TPsid = "garmerel_test";
	public string TPvic = "YOUR_TRIALPAY_VIC";

	public string TPtransactionID = string.Empty;

	#endregion Private

	#region Public

	#region Init
	void Init()
	{
		trialPayIntegration = TrialpayIntegration.getInstance();
		// The integration reaches CallbackTrialPay by this GameObject's name, so renaming the
		// object after this call breaks the callback.
		trialPayIntegration.registerUnitySendMessage(name, "CallbackTrialPay");
	}

	public void OpenOfferWall()
	{
		NetworkChecker.CheckConnection(() =>
		{
			if (trialPayIntegration == null) Init();
			// Debug builds open the wall with a fixed id in place of the user's uid.
			trialPayIntegration.openOfferwall(TPvic, (Debug.isDebugBuild) ? "garmerel_test" : UserData.instance.uid);
		}, null);
	}
	#endregion Init

	#region Static
	/// <summary>Create instance of TrialpayManager. You don't have to use this method if add TrialpayManager as component.</summary>
	public static void CreateInstance()
	{
		if (_instance == null)
		{
			Debug.Log("Creating Trialpay Manager instance");
			string instanceName = "TrialpayManager";
			GameObject instanceGameObject = new GameObject(instanceName);
			instanceGameObject.AddComponent<TrialpayManager>();
			// The component added above is copied with Instantiate, and the renamed copy becomes
			// the instance.
			GameObject instanceObjectTrialpayManager = Instantiate(instanceGameObject) as GameObject;
			instanceObjectTrialpayManager.name = instanceName;
			_instance = instanceObjectTrialpayManager.GetComponent<TrialpayManager>();
		}
	}
	#endregion Static
	#endregion Public

	private void GetBalance()
	{
		StartCoroutine(GettingBalance());
	}

	IEnumerator GettingBalance()
	{
		int retry = 0;

		// At most three polls, one second apart, and polling stops at the first positive balance.
		while(retry < 3)
		{
			WWW www = new WWW("https://www.trialpay.com/api/balance/?vic=" + TPvic + "&sid=" + TPsid);
			yield return www;

			Debug.Log("response Balance TrialPay >>> "+ www.text);

			// JObject
			JObject jo = JObject.Parse (www.text);

			if(jo == null)
			{
				yield break;
			}

			if(jo["balance"] != null)
			{
				// A balance that fails to parse sets TPbalance to 0, while an absent balance field
				// keeps the previous value.
				int.TryParse(jo["balance"].ToString(), out TPbalance);
			}

			if(jo["last_transaction_id"] != null)
			{
				TPtransactionID = jo["last_transaction_id"].ToString();
			}

			if (TPbalance > 0)
			{
				StartCoroutine (CheckoutingBalance());
				yield break;
			}

			retry++;

			yield return new WaitForSeconds(1);
		}

	}

	IEnumerator CheckoutingBalance()
	{
		WWW www = new WWW("https://www.trialpay.com/api/balance/?vic=" + TPvic + "&sid=" + TPsid + "&balance=" + TPbalance + "&last_transaction_id=" + TPtransactionID);
		yield return www;
		if(www.error != null)
		{
			Debug.Log("TrialPay " + www.error);
			yield break;
		}
		// Only a body of exactly 1 counts as success.
		string response = www.text == "1"? "SUCCESS": "ERROR";
		if(response == "SUCCESS")
		{
			string desc  = LocaleManager.instance.GetItem("get-free-bows", "{count}", TPbalance);
			string title = LocaleManager.instance.GetItem("trialplay-success-alert-title");

			WindowsManager.instance.ShowInfo(title, desc);

			// The amount credited is TPbalance as it was polled, added to the currency item that
			// GetItem(2) returns.
			UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(2).name, TPbalance);

			RequestTPLog.PostLog(null);

			Debug.Log("SUCCESS Trial Pay, Your earn "+ TPbalance + " money.");
			yield break;
		}
		Debug.Log("CHECKOUT ERROR");
	}

	#region Callbacks
	private void CallbackTrialPay()
	{
		Debug.Log("Trialpay callback");
		GetBalance();
	}
	#endregion Callbacks

}
