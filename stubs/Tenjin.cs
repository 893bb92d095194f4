// Stand-in for the Tenjin SDK (Tenjin, BaseTenjin): records and logs what it is asked.
using System.Collections.Generic;
using UnityEngine;

public class BaseTenjin {
	public string apiKey;
	// Every call, in order, for tests to read.
	public readonly List<string> calls = new List<string>();

	void Record(string call) {
		calls.Add(call);
		Debug.Log("Tenjin: " + call);
	}

	public void OptIn() { Record("OptIn"); }
	public void Connect() { Record("Connect"); }
	public void SendEvent(string eventName) { Record("SendEvent " + eventName); }

	public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature) {
		Record("Transaction " + productId + " " + currencyCode + " " + quantity + " " + unitPrice + " " + transactionId + " " + receipt + " " + signature);
	}
}

public static class Tenjin {
	static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

	public static BaseTenjin getInstance(string apiKey) {
		if (!instances.TryGetValue(apiKey, out BaseTenjin t)) instances[apiKey] = t = new BaseTenjin { apiKey = apiKey };
		return t;
	}
}
