using Core.Debugging;
using Core.Utils;
using System;
using System.Collections;

namespace FenvaDex {
    
    /// <summary>
    /// Product server.
    /// Holds all the functions related to getting Products from the FenvaDex.
    /// </summary>
    public class ProductServer : BaseServer {
        
        /// <summary>
        /// Product Server Delegate Interface.
        /// </summary>
        public interface IDelegate {
            
            /// <summary>
            /// Gets the products cache success.
            /// </summary>
            /// <param name="objHandler">Object handler.</param>
            void GetProductsCacheSuccess(Evrario.ResponseObjectHandler objHandler);
            
            /// <summary>
            /// Gets the products success.
            /// </summary>
            /// <param name="objHandler">Object handler.</param>
            void GetProductsSuccess(Evrario.ResponseObjectHandler objHandler);
            
            /// <summary>
            /// Gets the products fail.
            /// </summary>
            void GetProductsFail();
        }
        
        #region Member Data
        
        /// <summary>
        /// The member delegate.
        /// </summary>
        private IDelegate m_delegate;
        #endregion
        
        #region Public Paths
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FenvaDex.ProductServer"/> class.
        /// </summary>
        /// <param name="myDelegate">My delegate.</param>
        public ProductServer(IDelegate myDelegate) : base( myDelegate as RequestBaseBehaviour) {
            // The base receives the delegate only if it is a RequestBaseBehaviour.
            m_delegate = myDelegate;
        }
        
        /// <summary>
        /// Gets the products from the FenvaDex.
        /// </summary>
        /// <param name="cacheTime">Cache time.</param>
        public void GetProducts(int cacheTime = 0) {

            // These criteria let cached Product objects be returned to the cache callback rather
            // than mixed into the server response.
            Evrario.CacheSearchCriteria cacheSearchCriteria = new Evrario.CacheSearchCriteria();
            cacheSearchCriteria.type = typeof(EvrarioObjects.Product); 
            // With this false, cached products reach GetProductsCacheSuccessCallback and are kept
            // out of the server reply passed to GetProductsSuccessCallback.
            cacheSearchCriteria.includeInServerResponse = false;

            // The default cacheTime of 0 is passed straight through as the cache timeout; three
            // callbacks follow in the order fail, success, cache.
            EvrarioRequests.ProductRequests.GetProducts(new EvrarioRequests.ProductRequests.GetProductsOptions {
                requestGroupId = GetRequestGroup(),
                cacheTimeOut = cacheTime
            },
                                                      cacheSearchCriteria,
                                                      GetProductsFailCallback, 
                                                      GetProductsSuccessCallback,
                                                      GetProductsCacheSuccessCallback
            );
        }
        #endregion
        
        #region Private methods
        
        /// <summary>
        /// Gets the products from the FenvaDex and places them in cache until requested.
        /// </summary>
        /// <param name="objHandler">Object handler.</param>
        void GetProductsCacheSuccessCallback(Evrario.ResponseObjectHandler objHandler) {
            // A cached result and a later fresh result can each reach the delegate for the same
            // call.
            Debugger.Log("GetProductsCacheSuccessCallback", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET);
            m_delegate.GetProductsCacheSuccess(objHandler);
        }
        
        /// <summary>
        /// Callback from the FenvaDex when get products was successful.
        /// </summary>
        /// <param name="objHandler">Object handler.</param>
        void GetProductsSuccessCallback(Evrario.ResponseObjectHandler objHandler) {
            Debugger.Log("GetProductsSuccessCallback", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET);
            m_delegate.GetProductsSuccess(objHandler);
        }
        
        /// <summary>
        /// Callback from the FenvaDex if get products has failed.
        /// </summary>
        /// <param name="errorTable">Error table.</param>
        void GetProductsFailCallback(Hashtable errorTable) {
            Debugger.Log("GetProductsFailCallback", Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.MARKET);
            // The error table is only named in the log, not passed on, so the delegate gets no
            // failure details.
            m_delegate.GetProductsFail();  
        }
        #endregion
    }
}
