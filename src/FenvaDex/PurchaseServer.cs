using Core.Debugging;
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;
using System;
using System.Collections;
using UnityEngine;
using Evrario;

namespace FenvaDex {
    
    /// <summary>
    /// Purchase server.
    /// Sends purchase requests to the FenvaDex to confirm the purchase.
    /// </summary>
    public class PurchaseServer : BaseServer {
        
        /// <summary>
        /// Purchase Server Delegate Interface.
        /// </summary>
        public interface IDelegate {
            
            /// <summary>
            /// Purchase success.
            /// </summary>
            /// <param name="objHandler">Object handler.</param>
            void PurchaseSuccess(Evrario.ResponseObjectHandler objHandler);
            
            /// <summary>
            /// Purchase fail.
            /// </summary>
            void PurchaseFail();
        }
        
        #region Member Data
        
        /// <summary>
        /// The member delegate.
        /// </summary>
        private IDelegate m_delegate;
        #endregion
        
        #region Public methods
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FenvaDex.PurchaseServer"/> class.
        /// </summary>
        /// <param name="myDelegate">My delegate.</param>
        public PurchaseServer(IDelegate myDelegate) : base( myDelegate as Core.Utils.RequestBaseBehaviour ) {
            // The base receives the delegate only if it is a RequestBaseBehaviour.
            m_delegate = myDelegate;
        }

        #region Apple App Store Integration
        /// <summary>
        /// Purchase the app store product.
        /// </summary>
        /// <param name="productDefinitionID">Product definition ID.</param>
        /// <param name="receipt">Receipt.</param>
        /// <param name="restore">Restore.</param>
        /// <param name="localisedPrice">Localised price.</param>
        /// <param name="currencyCode">Currency code.</param>
        public void PurchaseAppStoreProduct(string productDefinitionID, string receipt, bool restore, string localisedPrice, string currencyCode) {

            // transactionId is never filled here, so the request always carries an empty
            // transaction id.
            string transactionId = String.Empty;
            string receiptInternal = String.Empty; 

            // The receipt must be a JSON object; if it decodes to something else, the cast fails
            // and the purchase is never sent.
            Hashtable receiptDict = (Hashtable)JSON.JsonDecode(receipt);
            Debugger.PrintHashTableAsServerObject(receiptDict, "receiptDict", 18);
            // If there is no "Payload" key, an empty receipt is still sent to the backend rather
            // than the call being stopped.
            if(receiptDict.ContainsKey("Payload")){
                receiptInternal = (string)receiptDict["Payload"];
            }
            
            // The argument order must match AppStorePurchaseOptions: the restore flag comes before
            // the price and currency code.
            Economy.AppStorePurchaseOptions opts = new Economy.AppStorePurchaseOptions(productDefinitionID, receiptInternal, restore, localisedPrice, currencyCode, transactionId);
            
            Debugger.Log("OnAppStorePurchasedComplete code " + productDefinitionID, 18);
            Debugger.Log("OnAppStorePurchasedComplete receipt " + receiptInternal, 18);
            Debugger.Log("OnAppStorePurchasedComplete restore " + restore, 18);
            Debugger.Log("OnAppStorePurchasedComplete metadata.localizedPrice.ToString() " + localisedPrice, 18);
            Debugger.Log("OnAppStorePurchasedComplete metadata.isoCurrencyCode " + currencyCode, 18);
            
            // The error callback is passed before the success callback, as in the other request
            // calls.
            Economy.RequestAppStorePurchase(opts, PurchaseAppStoreProductFailCallback, PurchaseAppStoreProductSuccessCallback);
        }
        
        /// <summary>
        /// Callback for when the Apple App Store purchase has succeeded in the FenvaDex.
        /// </summary>
        /// <param name="objHandler">Object handler.</param>
        void PurchaseAppStoreProductSuccessCallback(Evrario.ResponseObjectHandler objHandler) {
            Debugger.Log("PurchaseAppStoreProductSuccessCallback SUCCESS", Debugger.Severity.MESSAGE, 18);
            m_delegate.PurchaseSuccess(objHandler);
        }
        
        /// <summary>
        /// Callback for when the Apple App Store purchase has failed in the FenvaDex.
        /// </summary>
        /// <param name="errorTable">Error table.</param>
        void PurchaseAppStoreProductFailCallback(Hashtable errorTable) {
            // Although the log says SUCCESS, this runs only on failure; the error table is printed
            // and not passed to the delegate.
            Debugger.Log("PurchaseAppStoreProductFailCallback SUCCESS", Debugger.Severity.MESSAGE, 18);
            Debugger.PrintHashTableAsServerObject(errorTable, "Error", 0);
            m_delegate.PurchaseFail();
        }
        #endregion
        #endregion
    }
}
