using Core;
using EvrarioRequests;
using System.Collections;
using Core.Analytics;
using Core.Utils;
using Evrario;
using EvrarioObjects;
using Core.Debugging;

namespace FenvaDex {
    
    /// <summary>
    /// Player server.
    /// Holds all the functions related to getting and creating Players within the FenvaDex and assigning Player ID.
    /// </summary>
    public class PlayerServer : BaseServer {
        
        #region Interface
        
        /// <summary>
        /// Used for responding to callbacks related to creating Players from the FenvaDex.
        /// </summary>
        public interface IDelegateCreate {
            
            /// <summary>
            /// Player got created.
            /// </summary>
            /// <param name="player">Player.</param>
            void PlayerCreated(Player player);
            
            /// <summary>
            /// Player is available for use.
            /// </summary>
            /// <param name="player">Player.</param>
            void SetPlayer(Player player);
            
            /// <summary>
            /// Failed to get a player.
            /// </summary>
            void Error();
        }
        #endregion
        
        #region Member Data
        
        /// <summary>
        /// The member delegate create.
        /// </summary>
        private IDelegateCreate m_delegateCreate;
        #endregion
        
        #region Public methods
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FenvaDex.PlayerServer"/> class.
        /// </summary>
        /// <param name="myDelegateCreate">My delegate create.</param>
        public PlayerServer(IDelegateCreate myDelegateCreate) : base( myDelegateCreate as RequestBaseBehaviour ) {
            // As in the other servers, the base gets the delegate only when it is also a
            // RequestBaseBehaviour.
            m_delegateCreate = myDelegateCreate;
        }
        
        /// <summary>
        /// Creates an blank player on the FenvaDex.
        /// </summary>
        public void CreatePlayer() {
            
            // The value sent as the country code is the device language code.
            string countryCode = MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode();

            // The last argument is passed as null; the error callback is listed before the success
            // callback, which is the order these request calls take.
            Users.CreateUser(countryCode, NewPlayerError, NewPlayerSuccess, null);
        }
        
        /// <summary>
        /// Callback from the FenvaDex for creating a new blank player.
        /// </summary>
        /// <param name="response">Response.</param>
        void NewPlayerSuccess(ResponseObjectHandler response) {
            Debugger.Log("created new blank player", Debugger.Severity.MESSAGE, 0);

            // The auth must be saved before Handler.Initialize reads authPlayerId, or the handler
            // starts with the old or empty id.
            MonoSingleton<FenvaDex>.Instance.AuthDetails.SaveAuth(response);
            Handler.Initialize(MonoSingleton<FenvaDex>.Instance.AuthDetails.authPlayerId);
            // The created player is read from hit 0 only after auth is stored, so the delegate
            // sees a player whose auth is already in place.
            Player newPlayer = response.GetHitFromIndex<Player>(0);
            
            m_delegateCreate.PlayerCreated(newPlayer);
        }
        
        /// <summary>
        /// Callback from the FenvaDex for error when requesting player.
        /// </summary>
        /// <param name="error">Error.</param>
        void NewPlayerError(Hashtable error) {
            Debugger.Error("new player failed", 0);
            // Create, get and update failures all call the same Error(), so the delegate cannot
            // tell which step failed.
            m_delegateCreate.Error();
        }
        
        /// <summary>
        /// Gets the current player from the FenvaDex, providing correct auth token.
        /// </summary>
        public void GetPlayer() {
            
            // Asks only for the player whose id is in the saved auth, so CreatePlayer must have
            // succeeded at least once before this.
            Users.UsersOptions options = new Users.UsersOptions( new string[] { MonoSingleton<FenvaDex>.Instance.AuthDetails.authPlayerId } );
            Users.GetUsers(options, GetPlayerError, GetPlayerSuccess);
        }
        
        /// <summary>
        /// Callback from the FenvaDex when the get player function was successful.
        /// </summary>
        /// <param name="response">Response.</param>
        void GetPlayerSuccess(ResponseObjectHandler response) {
            Debugger.Log("get player success", Debugger.Severity.MESSAGE, 0);
            
            Player newPlayer = response.GetHitFromIndex<Player>(0);
            // Fetching and updating both report through SetPlayer; only creation uses
            // PlayerCreated.
            m_delegateCreate.SetPlayer(newPlayer);
        }
        
        /// <summary>
        /// Callback from the FenvaDex when the player request has failed.
        /// </summary>
        /// <param name="error">Error.</param>
        void GetPlayerError(Hashtable error) {
            Debugger.Error("get player failed", 0);
            m_delegateCreate.Error();
        }
        
        /// <summary>
        /// Updates the current player with the provided country code.
        /// </summary>
        /// <param name="countryCode">Country code.</param>
        public void UpdatePlayer(string countryCode) {
            
            // Only the first option is set; the nulls leave the other player fields out of the
            // update.
            Users.UpdateOptions options = new Users.UpdateOptions(countryCode, null, null, null, null, null);
            Users.UpdateUser(options, UpdatePlayerError, UpdatePlayerSuccess);
        }
        
        /// <summary>
        /// Updates the player notification token.
        /// </summary>
        /// <param name="token">Token.</param>
        public void UpdatePlayerNotificationToken(string token) {
            
            Debugger.Log("UpdatePlayerNotificationToken", Debugger.Severity.MESSAGE, 0);

            // The token goes in the sixth slot, with the same null pattern as the country update;
            // the argument order must match UpdateOptions.
            var options = new Users.UpdateOptions(null, null, null, null, null, token);
            Users.UpdateUser(options, UpdatePlayerError, UpdatePlayerSuccess);
        }
        
        /// <summary>
        /// Callback from the FenvaDex when the update player function was successful.
        /// </summary>
        /// <param name="response">Response.</param>
        void UpdatePlayerSuccess(ResponseObjectHandler response) {
            Debugger.Log("UpdatePlayerSuccess", Debugger.Severity.MESSAGE, 0);
            
            Player newPlayer = response.GetHitFromIndex<Player>(0);
            m_delegateCreate.SetPlayer(newPlayer);
        }
        
        /// <summary>
        /// Callback from the FenvaDex when the update player request has failed.
        /// </summary>
        /// <param name="error">Error.</param>
        void UpdatePlayerError(Hashtable error) {
            Debugger.Error("UpdatePlayerError", 0);
            m_delegateCreate.Error();
        }
        
        /// <summary>
        /// Submits the analytics about the attribution/acquisition of the player that just installed the game from the Ad-Platforms to the FenvaDex.
        /// </summary>
        /// <param name="playerID">Player used to send data to the FenvaDex.</param>
        /// <param name="acquisition">Acquisition.</param>
        public void UpdateAcquisition(string playerID, Player.Acquisition acquisition) {
            
            // Reads acquisition.campaign, so a null acquisition throws here before any request is
            // sent.
            Debugger.Log("UpdateAcquisition(" + playerID + ", " + acquisition.campaign + ")", 0);

            var options = new Users.UpdatePlayerAcquisitionDataOptions(playerID, acquisition);
            Users.UpdatePlayerAcquisitionData(options, UpdatePlayerAcquisitionError, UpdatePlayerAcquisitionSuccess);
        }

        /// <summary>
        /// Callback from the FenvaDex when the acquisition update was successful.
        /// </summary>
        /// <param name="response">Response.</param>
        void UpdatePlayerAcquisitionSuccess(ResponseObjectHandler response) {
            // A success here is only logged; no delegate is told.
            Debugger.Log("UpdatePlayerAcquisitionSuccess", 0);
        }
        
        /// <summary>
        /// Callback from the FenvaDex when the acquisition update has failed.
        /// </summary>
        /// <param name="error">Error.</param>
        void UpdatePlayerAcquisitionError(Hashtable error) {
            // A failure is only logged and does not call Error(), so acquisition problems never
            // reach the create delegate; a non-int "code" throws.
            Debugger.Error(((int)error["code"]).ToString() + " :: " + error["status"], 0);
        }
        #endregion
    }
}
