/*
 * Asks the FenvaDex for the player's bank and the currency list and hands each outcome to one
 * IDelegate. Each request carries the group GetRequestGroup returns. The error table is dropped,
 * so the fail methods get no detail. Bank answers pass on as they come, while the currency answer
 * is first turned into a list.
 */
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;
using System.Collections.Generic;

namespace FenvaDex {
    
    /// <summary>
    /// Bank server.
    /// Gets the player's bank and the currencies from the FenvaDex.
    /// </summary>
    public class BankServer : BaseServer {
        
        /// <summary>
        /// Bank Server Delegate Interface.
        /// </summary>
        public interface IDelegate {
            void GetBankSuccess(Evrario.ResponseObjectHandler responseObjectHandler);
            
            /// <summary>
            /// An older answer from the cache, while the FenvaDex is asked.
            /// </summary>
            void GetBankCacheSuccess(Evrario.ResponseObjectHandler responseObjectHandler);
            void GetBankFail();
            void GetCurrenciesSuccess(List<Currency> currencies);
            void GetCurrenciesFail();
        }
        
        private IDelegate m_delegate;
        
        /// <summary>
        /// The same object goes to the base as a RequestBaseBehaviour; the as cast gives null when
        /// the delegate is not one.
        /// </summary>
        public BankServer(IDelegate myDelegate) : base( myDelegate as RequestBaseBehaviour ) {
            m_delegate = myDelegate;
        }
        
        public void GetBank() {
            // A cached answer may reach GetBankCacheSuccess while the FenvaDex is still asked; its
            // own answer goes to GetBankSuccess.
            BankRequests.GetBank(new BaseOptions { requestGroupId = GetRequestGroup() },
                                 errorTable => m_delegate.GetBankFail(),
                                 m_delegate.GetBankSuccess,
                                 m_delegate.GetBankCacheSuccess);
        }
        
        public void GetCurrencies() {
            BankRequests.GetCurrencies(new BaseOptions { requestGroupId = GetRequestGroup() },
                                       errorTable => m_delegate.GetCurrenciesFail(),
                                       objHandler => {
                                           // Hits that GetHitFromIndex returns as null are
                                           // skipped; with no hits the delegate still gets
                                           // GetCurrenciesSuccess with an empty list.
                                           List<Currency> currencies = new List<Currency>();
                                           for (int i = 0; i < objHandler.GetNumHits(); i++) {
                                               Currency currency = objHandler.GetHitFromIndex<Currency>(i);
                                               if (currency != null) {
                                                   currencies.Add(currency);
                                               }
                                           }
                                           m_delegate.GetCurrenciesSuccess(currencies);
                                       });
        }
    }
}
