using Core.Debugging;
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;
using System;
using System.Collections;
using System.Collections.Generic;
using Evrario;

namespace FenvaDex {
    
    /// <summary>
    /// Leaderboard Server class.
    /// Holds all the functions related to getting and posting scores from/to the FenvaDex.
    /// </summary>
    public class LeaderboardServer : BaseServer {
        
        /// <summary>
        /// Leaderboard Server Callback Interface.
        /// </summary>
        public interface IDelegate {
            
            /// <summary>
            /// Leaderboards the success alert.
            /// </summary>
            /// <param name="scores">Scores.</param>
            void LeaderboardSuccess(List<HighScoreObject> scores);
            
            /// <summary>
            /// Leaderboards the fail alert.
            /// </summary>
            /// <param name="error">Error.</param>
            void LeaderboardFail(Hashtable error);
        }
        
        #region Member Data
        
        /// <summary>
        /// The member delegate.
        /// </summary>
        private IDelegate m_delegate;
        #endregion
        
        #region Public methods
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FenvaDex.LeaderboardServer"/> class.
        /// </summary>
        /// <param name="myDelegate">My delegate.</param>
        public LeaderboardServer(IDelegate myDelegate) : base( myDelegate as RequestBaseBehaviour ) {
            // The interface is also passed to the base as a RequestBaseBehaviour; if the delegate
            // is not one, the base receives null while callbacks still go to this field.
            m_delegate = myDelegate;
        }
        
        /// <summary>
        /// Get leaderboard with a group of high scores from the FenvaDex.
        /// </summary>
        /// <param name="code">Code.</param>
        public void GetLeaderboard(string[] code) {
            
            // All three GetLeaderboard overloads build the same request and differ only in the
            // codes passed; keep their cache timeout and request group in step.
            Leaderboard.GetLeaderboard getLeaderboard = new Leaderboard.GetLeaderboard(code);
            // Responses for this request may be served from cache for up to 5000, in whatever unit
            // the request library uses for cacheTimeOut.
            getLeaderboard.cacheTimeOut = 5000;
            // Tagging with this server's request group lets requests issued through it be handled
            // as one group.
            getLeaderboard.requestGroupId = GetRequestGroup();
            
            Leaderboard.RequestLeaderboardScore(getLeaderboard, GetLeaderboardFailedCallback, GetLeaderboardSuccessCallback);
        }
        
        /// <summary>
        /// Get leaderboard with a single code from the FenvaDex.
        /// </summary>
        /// <param name="code">Code.</param>
        public void GetLeaderboard(string code) {
            
            // Wraps the single code in a one-element array so the same GetLeaderboard request type
            // serves both overloads.
            string[] codes = new string[1];
            codes[0] = code;
            
            Leaderboard.GetLeaderboard getLeaderboard = new Leaderboard.GetLeaderboard(codes);
            getLeaderboard.cacheTimeOut = 5000;
            getLeaderboard.requestGroupId = GetRequestGroup();
            
            Leaderboard.RequestLeaderboardScore(getLeaderboard, GetLeaderboardFailedCallback, GetLeaderboardSuccessCallback);
        }
        
        /// <summary>
        /// Get the default leaderboard from the FenvaDex.
        /// </summary>
        public void GetLeaderboard() {
            
            // The parameterless request leaves the codes to the request's own default.
            Leaderboard.GetLeaderboard getLeaderboard = new Leaderboard.GetLeaderboard();
            getLeaderboard.cacheTimeOut = 5000;
            getLeaderboard.requestGroupId = GetRequestGroup();
            
            Leaderboard.RequestLeaderboardScore(getLeaderboard, GetLeaderboardFailedCallback, GetLeaderboardSuccessCallback);
        }
        #endregion
        
        #region Private methods
        
        /// <summary>
        /// Success callback from the FenvaDex for Get Leaderboard.
        /// </summary>
        /// <param name="objHandler">Response Object Handler.</param>
        public void GetLeaderboardSuccessCallback(ResponseObjectHandler objHandler) {
            // Runs for both fresh and cached responses, so it must not assume a network round trip
            // happened.
            Debugger.Log("GetLeaderboard SuccessCallback ", 3);
            
            // Create HighScoreObject
            HighScoreObject highscoreObj = objHandler.GetHitFromIndex<HighScoreObject>(0);
            
            // Get Helper Objects from Highscore Object
            List<HighScoreObject> top10scores = objHandler.GetHelperObjects<HighScoreObject>();
            
            //Add current proposed score into top 10 scores
            top10scores.Add(highscoreObj);
            
            // Sort them by score
            top10scores.Sort(SortByScore);
            
            // The list handed over holds the helper scores plus hit 0, sorted highest first; with
            // no helpers it holds only hit 0.
            m_delegate.LeaderboardSuccess(top10scores);
        }
        
        /// <summary>
        /// Failed callback from the FenvaDex.
        /// </summary>
        /// <param name="error">Error Generic Hashtable.</param>
        public void GetLeaderboardFailedCallback(Hashtable error) {
            // Assumes the error table holds an int under "code"; a missing or non-int value throws
            // here before the delegate is told.
            Debugger.Log("Leaderboard: FailedCallback " + ((int)error["code"]).ToString() + " :: " + error["status"], 3);
            m_delegate.LeaderboardFail(error);
        }
        
        /// <summary>
        /// Post leaderboard data to the FenvaDex.
        /// </summary>
        /// <param name="score">Score.</param>
        /// <param name="code">Code.</param>
        public void PostLeaderboardData(int score, string[] code) {
            
            // Posting uses the same 5000 cache timeout and request group as fetching, so a posted
            // score and a later read may share cached data.
            Leaderboard.PostLeaderboard postLeaderboard = new Leaderboard.PostLeaderboard(score, code);
            postLeaderboard.cacheTimeOut = 5000;
            postLeaderboard.requestGroupId = GetRequestGroup();
            
            Leaderboard.PostLeaderboardScore(postLeaderboard, UpdateFailedCallback, UpdateSuccessCallback);
        }
        
        /// <summary>
        /// Post leaderboard data with a single code to the FenvaDex.
        /// </summary>
        /// <param name="score">Score.</param>
        /// <param name="code">Code.</param>
        public void PostLeaderboardData(int score, string code) {
            
            // One code becomes a one-element array, as in GetLeaderboard(string).
            string[] codes = new string[1];
            codes[0] = code;
            
            Leaderboard.PostLeaderboard postLeaderboard = new Leaderboard.PostLeaderboard(score, codes);
            postLeaderboard.cacheTimeOut = 5000;
            postLeaderboard.requestGroupId = GetRequestGroup();
            
            Leaderboard.PostLeaderboardScore(postLeaderboard, UpdateFailedCallback, UpdateSuccessCallback);
        }
        
        /// <summary>
        /// Post leaderboard data without codes to the FenvaDex.
        /// </summary>
        /// <param name="score">Score.</param>
        public void PostLeaderboardData(int score) {
            
            // An empty array, not null, is sent when no codes are given, so the request always
            // gets a valid array.
            string[] codes = new string[0];
            
            Leaderboard.PostLeaderboard postLeaderboard = new Leaderboard.PostLeaderboard(score, codes);
            postLeaderboard.cacheTimeOut = 5000;
            postLeaderboard.requestGroupId = GetRequestGroup();
            
            Leaderboard.PostLeaderboardScore(postLeaderboard, UpdateFailedCallback, UpdateSuccessCallback);
        }
        
        /// <summary>
        /// Callback for when the rank of the player has successfully been updated on the FenvaDex.
        /// </summary>
        /// <param name="objHandler">Response Object Handler.</param>
        public void UpdateSuccessCallback(ResponseObjectHandler objHandler) {
            // A post returns the same shape as a get: hit 0 is the player's score and the helpers
            // are other entries.
            Debugger.Log("Leaderboard: SuccessCallback ", 3);
            
            // Create HighScoreObject
            HighScoreObject highscoreObj = objHandler.GetHitFromIndex<HighScoreObject>(0);
            
            // Get Helper Objects from Highscore Object
            List<HighScoreObject> top10scores = objHandler.GetHelperObjects<HighScoreObject>();
            
            // Add player to scores list
            top10scores.Add(highscoreObj);
            
            // Sort them by score
            top10scores.Sort(SortByScore);
            
            // The same delegate method serves get and post, so the delegate cannot tell which
            // request produced the list.
            m_delegate.LeaderboardSuccess(top10scores);
        }
        
        /// <summary>
        /// Failed callback from the FenvaDex.
        /// </summary>
        /// <param name="error">Error Generic Hashtable.</param>
        public void UpdateFailedCallback(Hashtable error) {
            // Same cast rule as GetLeaderboardFailedCallback: "code" must be an int or this
            // throws.
            Debugger.Log("Leaderboard: FailedCallback " + ((int)error["code"]).ToString() + " :: " + error["status"], 3);
            m_delegate.LeaderboardFail(error);
        }
        
        /// <summary>
        /// Returns an int in order to sort the scores into descending order.
        /// </summary>
        /// <returns>The by score.</returns>
        /// <param name="scoreOne">Score one.</param>
        /// <param name="scoreTwo">Score two.</param>
        static int SortByScore(HighScoreObject scoreOne, HighScoreObject scoreTwo) {
            // The arguments are swapped to sort in descending order, e.g. scores 10, 30, 20 sort
            // to 30, 20, 10; equal scores keep no set order because List.Sort is not stable.
            return scoreTwo.score.CompareTo(scoreOne.score);
        }
        #endregion
    }
}
