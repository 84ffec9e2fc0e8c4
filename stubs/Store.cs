// Stand-in for the app store's billing service behind IAPManager: it knows the products and
// their localized price text, and answers unpaid: no purchase goes through and nothing is owned.
// Only a test's own call (PayForPurchases) makes it take payment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class Store
	{
		static readonly HashSet<string> owned = new HashSet<string>();
		static bool pays;

		/// <summary>Only tests call this.</summary>
		public static void PayForPurchases(bool pay) { pays = pay; if(!pay) owned.Clear(); }

		public static string LocalizedPrice(string productId)
		{
			return productId == "unlock_all_colors" ? "$2.99" : "$0.99";
		}

		public static bool Owns(string productId) { return owned.Contains(productId); }

		/// <summary>Calls back with true once paid, or false when the store refuses.</summary>
		public static void Purchase(string productId, Action<bool> done)
		{
			if(pays) owned.Add(productId);
			Engine.Print("store", productId + (pays ? ": purchased" : ": payment declined"));
			done(pays);
		}
	}
}
