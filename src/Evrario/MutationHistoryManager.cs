using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using EvrarioRequests;
using UnityEngine;

namespace Evrario
{
	/// <summary>
	/// The local ledger of bank and inventory changes (spends and grants) that the server has not
	/// applied yet; the balances the game shows are the server's plus these. The ledger is kept on the
	/// device and sent to the server, the changes of one frame together. A change leaves the ledger
	/// when the server has applied it (its answer updates the Bank and Inventory the game holds) or
	/// refused it; after any other failure it is sent again with the next change or start.
	/// </summary>
	public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
	{
		private const string PREFS_KEY = "mutation_history";
		/// <summary>
		/// The server's answer when a change would take a balance below 0.
		/// </summary>
		private const int ERROR_CODE_REFUSED = 409;
		private const string BANK = "bank";
		private const string INVENTORY = "inventory";

		[Serializable]
		public class Mutation
		{
			public string id;
			public string kind;
			public string code;
			public int amount;
		}

		[Serializable]
		public class Ledger
		{
			public List<Mutation> mutations = new List<Mutation>();
		}

		private Ledger m_ledger = new Ledger();
		private List<Mutation> m_sending;
		private bool m_sendPending;

		protected override void Init()
		{
			if (PlayerPrefs.HasKey(PREFS_KEY))
			{
				m_ledger = JsonUtility.FromJson<Ledger>(PlayerPrefs.GetString(PREFS_KEY, string.Empty));
			}
			m_sendPending = true;
		}

		public void DoBankTransaction(string currencyCode, int amount)
		{
			Add(BANK, currencyCode, amount);
		}

		public void DoInventoryTransaction(string itemCode, int quantity)
		{
			Add(INVENTORY, itemCode, quantity);
		}

		public int GetBankMutation(string currencyCode)
		{
			return Sum(BANK, currencyCode);
		}

		public int GetInventoryMutation(string itemCode)
		{
			return Sum(INVENTORY, itemCode);
		}

		/// <summary>
		/// How many of the item the unapplied changes alone give.
		/// </summary>
		public int GetInventoryItemBalance(string itemCode)
		{
			return Sum(INVENTORY, itemCode);
		}

		protected override void Update()
		{
			base.Update();
			if (m_sendPending && m_sending == null)
			{
				m_sendPending = false;
				Send();
			}
		}

		private void Add(string kind, string code, int amount)
		{
			m_ledger.mutations.Add(new Mutation { id = Guid.NewGuid().ToString("N"), kind = kind, code = code, amount = amount });
			Save();
			m_sendPending = true;
		}

		private int Sum(string kind, string code)
		{
			int sum = 0;
			foreach (Mutation mutation in m_ledger.mutations)
			{
				if (mutation.kind == kind && mutation.code == code)
				{
					sum += mutation.amount;
				}
			}
			return sum;
		}

		private void Send()
		{
			if (m_ledger.mutations.Count == 0)
			{
				return;
			}
			m_sending = new List<Mutation>(m_ledger.mutations);
			ArrayList mutations = new ArrayList();
			foreach (Mutation mutation in m_sending)
			{
				mutations.Add(new Hashtable { { "id", mutation.id }, { "kind", mutation.kind }, { "code", mutation.code }, { "amount", mutation.amount } });
			}
			Economy.RequestMutations(new Economy.MutationsOptions(mutations), SendFailed, SendSucceeded);
		}

		private void SendSucceeded(ResponseObjectHandler responseObjectHandler)
		{
			Forget();
		}

		private void SendFailed(Hashtable error)
		{
			if ((int)error["code"] == ERROR_CODE_REFUSED)
			{
				Forget();
			}
			m_sending = null;
		}

		private void Forget()
		{
			m_ledger.mutations.RemoveAll(mutation => m_sending.Contains(mutation));
			m_sending = null;
			Save();
		}

		private void Save()
		{
			PlayerPrefs.SetString(PREFS_KEY, JsonUtility.ToJson(m_ledger));
			PlayerPrefs.Save();
		}
	}
}
