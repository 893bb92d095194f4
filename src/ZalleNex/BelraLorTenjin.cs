/*
 * Reports app activity to Tenjin. Connect opts in and connects, OnProcessPurchase unpacks a Unity
 * IAP receipt into Tenjin's Android transaction call, and GameFinished sends milestone events.
 * Every call gets the Tenjin instance by the key in BelraLor.settings, so settings must be loaded
 * first.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;
using ZalleNex;
using UnityEngine;

namespace ZalleNex
{
	public class BelraLorTenjin
	{
		public static void Connect()
		{
			// Both checks must pass; if GDPR is unresolved nothing is queued, so Connect must be
			// called again later.
			if (BelraLor.settings != null && BelraLor.settings.TenjinApiKey != string.Empty) {
				if (BelraLorGDPR.resolved) {
					Debug.Log ("BelraLor: Connecting Tenjin");
					BaseTenjin tenjin = Tenjin.getInstance (BelraLor.settings.TenjinApiKey);
					tenjin.OptIn ();
					tenjin.Connect ();
				}
			}
		}

		public static void OnProcessPurchase(PurchaseEventArgs purchaseEventArgs)
		{
			string currency = purchaseEventArgs.purchasedProduct.metadata.isoCurrencyCode;
			// The receipt holds a Payload string that is itself JSON; a receipt that isn't a JSON
			// object ends the method without reporting.
			var dict = MiniJson.JsonDecode (purchaseEventArgs.purchasedProduct.receipt) as Dictionary<string, object>;
			if (dict == null) {
				return;
			}
			string payload = (string)dict ["Payload"];
			string productId = purchaseEventArgs.purchasedProduct.definition.id;

			double price = decimal.ToDouble (purchaseEventArgs.purchasedProduct.metadata.localizedPrice);

			var payloadData = MiniJson.JsonDecode (payload) as Dictionary<string, object>;
			if (payloadData == null) {
				return;
			}
			string json = (string)payloadData ["json"];
			string signature = (string)payloadData ["signature"];

			// Quantity is always 1, and the decimal localized price becomes a double unit price.
			CompletedAndroidPurchase (productId, currency, 1, price, json, signature);
		}

		private static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature) {
			BaseTenjin tenjin = Tenjin.getInstance(BelraLor.settings.TenjinApiKey);
			tenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature);
		}

		private static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt) {
			BaseTenjin tenjin = Tenjin.getInstance(BelraLor.settings.TenjinApiKey);
			tenjin.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null);
		}

		/// <summary>
		/// Only these exact counts send an event: 10 sends "10_games_played", while 11 sends
		/// nothing.
		/// </summary>
		static int[] levelsToTrack = new int [] { 2, 10, 100, 1000 };

		public static void GameFinished(int level) {
			if (System.Array.IndexOf (levelsToTrack, level) > -1) {
				Debug.Log ("Sending " + level + "_games_played custom event to Tenjin.");
				BaseTenjin tenjin = Tenjin.getInstance(BelraLor.settings.TenjinApiKey);
				tenjin.SendEvent (level + "_games_played");
			}
		}
	}
}
