/*
 * Keeps the latest bank response from BankServer and answers balance and affordability questions
 * by adding MutationHistoryManager's per-currency mutation to the cached balances. Init creates
 * the server and requests both the bank and the currencies. New-player and account-swap events
 * repeat both requests. Cached and live bank responses both replace the stored handler, but only
 * the live one raises the bank-fetched event.
 */
using System.Collections.Generic;
using UnityEngine;

using EvrarioObjects;
using FenvaDex;
using Evrario.Utils;

using Core.Analytics;
using Core.Events;
using Core.Utils;
using Core.Debugging;

namespace Evrario.Market
{
    public class BankManager : MonoSingleton<BankManager>, BankServer.IDelegate
    {
        BankServer m_bankServer;

        // ResponseObjectHandler responsible for passing data when server call returns
        private ResponseObjectHandler m_responseObjectHandler;

		public BankManager()
        {
        }

        protected override void Init()
        {
            m_bankServer = new BankServer(this);
            m_bankServer.GetBank();
            m_bankServer.GetCurrencies();
        }

        /// <summary>
        /// Subscribes here, but the handlers call m_bankServer, which Init creates, so they depend
        /// on Init having run first.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
			EvrarioEvents.PlayerSwappedAccount += HandleSwappedAccount;
            EvrarioEvents.NewPlayer += HandleNewPlayer;
        }

        private void HandleNewPlayer(Player player)
        {
            m_bankServer.GetBank();
            m_bankServer.GetCurrencies();
        }

        private void HandleSwappedAccount(Player player)
        {
            m_bankServer.GetBank();
            m_bankServer.GetCurrencies();
        }

        /// <summary>
        /// Reads the Bank from the first hit of the stored response and falls back to the handler's
        /// helper object; it returns null until a response has arrived.
        /// </summary>
        private Bank GetBankObjectFromCache()
        {
            Bank playerBank = null;

            if (m_responseObjectHandler != null)
            {
				playerBank = m_responseObjectHandler.GetHitFromIndex<Bank>(0);

				// Fallback in case hit in handler failed
                if (playerBank == null)
                {
                    playerBank = m_responseObjectHandler.GetHelperObject<Bank>();
                }
            }

            return playerBank;
        }

        /// <summary>
        /// A currency missing from the cached balances gives false even if the mutation alone would
        /// cover the cost. Example: balance 50, mutation -20 and cost 30 give 30 &gt;= 30, so the
        /// result is true.
        /// </summary>
        public bool CanAffordProduct(Product product)
        {
            Bank playerBank = GetBankObjectFromCache();
            string costCurrency = product.GetCostCurrency();
            int cost = product.GetCost();
            int mutation = MutationHistoryManager.Instance.GetBankMutation(costCurrency);

            if (playerBank != null && playerBank.balances.ContainsKey(costCurrency))
            {
                int balance = playerBank.balances[costCurrency];

                if (balance + mutation >= cost)
                {
                    return true;
                }
            }

			return false;
        }

        /// <summary>
        /// Unlike CanAffordProduct, a missing currency counts as 0 before the mutation is added,
        /// and the sum is clamped at 0 after the assert. Example: 100 plus a mutation of -120 gives
        /// -20; the assert reports it and 0 is returned.
        /// </summary>
        public int GetCurrencyBalance(string currencyCode)
        {
            Bank playerBank = GetBankObjectFromCache();
            int currencyBalance = 0;

            if (playerBank != null && playerBank.balances.ContainsKey(currencyCode))
            {
                currencyBalance = playerBank.balances[currencyCode];
            }

			int mutation = MutationHistoryManager.Instance.GetBankMutation(currencyCode);
			currencyBalance += mutation;

            Debugger.Assert(currencyBalance >= 0, "balance for currency: " + currencyCode + ", has dropped below 0");

			currencyBalance = Mathf.Max(0, currencyBalance);

			return currencyBalance;
        }

        #region FenvaDex.BankServer.IDelegate
        public void GetBankCacheSuccess(ResponseObjectHandler responseObjectHandler)
        {
            m_responseObjectHandler = responseObjectHandler;
        }

		public void GetBankSuccess(ResponseObjectHandler responseObjectHandler)
		{
			m_responseObjectHandler = responseObjectHandler;

			EvrarioEvents.SendBankFetchedEvent();
		}

		public void GetBankFail()
		{
		}

		public void GetCurrenciesSuccess(List<Currency> currencies)
        {
        }

        public void GetCurrenciesFail()
        {
        }
        #endregion
    }

}
