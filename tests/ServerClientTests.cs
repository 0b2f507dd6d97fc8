/*
 * Tests the game's server client against a local test server. Each test starts the client
 * singletons and runs engine frames until a callback, event or stored record shows up. Two small
 * delegates keep the level and leaderboard results and errors. The tests cover player creation and
 * reuse, levels, settings mapping, leaderboard posts, failed requests, cached answers, analytics
 * and S3 files. Disposing the server mid-test makes later requests fail or fall back to the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Core.Analytics;
using Core.Utils;
using Evrario;
using Evrario.Utils;
using EvrarioObjects;
using FenvaDex;
using GameServerStandIn;
using PlinkoServerObject;
using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// The game's server client against the server stand-in, started for each test.
    /// </summary>
    public class ServerClientTests : ServerTest
    {
        /// <summary>
        /// Records GetLevels results; received and error stay null until a callback runs, which is
        /// what the waits check.
        /// </summary>
        private sealed class Levels : LevelServer.IDelegate
        {
            public List<PlinkoServerObject.Level> received;
            public Hashtable error;
            /// <summary>
            /// Hits are read in the id order that GetOrder gives, so the list keeps the server's
            /// order.
            /// </summary>
            public void GetLevelsSuccess(ResponseObjectHandler objHandler) => received = objHandler.GetOrder().Select(id => objHandler.GetHit<PlinkoServerObject.Level>(id)).ToList();
            public void GetLevelsFail(Hashtable error) => this.error = error;
        }

        /// <summary>
        /// Same pattern for the leaderboard: scores or error is set by whichever callback runs.
        /// </summary>
        private sealed class Board : LeaderboardServer.IDelegate
        {
            public List<HighScoreObject> scores;
            public Hashtable error;
            public void LeaderboardSuccess(List<HighScoreObject> scores) => this.scores = scores;
            public void LeaderboardFail(Hashtable error) => this.error = error;
        }

        [Fact]
        public void AFreshStartCreatesAPlayerAndTheNextStartReusesIt()
        {
            Player created = null;
            string country = null;
            Action<Player> onNewPlayer = player => created = player;
            Action<string> onCountry = code => country = code;
            // The events are static, so the handlers are removed in finally or they would still
            // fire in later tests.
            EvrarioEvents.NewPlayer += onNewPlayer;
            try
            {
                Start();
                RunUntil(() => created != null);
                string playerId = PlinkoServer.Instance.AuthDetails.authPlayerId;
                Assert.Equal(created.objectID, playerId);
                Assert.Equal("pancake", PlinkoServer.Instance.AuthDetails.authGameId);

                // A restart: a new scene, with the device's PlayerPrefs read back from disk.
                Engine.Reset();
                created = null;
                // For a returning player no new-player event comes, so the country code arriving
                // is what shows the second start has gone far enough.
                DeviceSettings.RecievedCountryCodeNetwork += onCountry;
                Start();
                RunUntil(() => country != null);
                // Still null after the restart: the saved auth was reused and no second player was
                // created.
                Assert.Null(created);
                Assert.Equal(playerId, PlinkoServer.Instance.AuthDetails.authPlayerId);
            }
            finally
            {
                EvrarioEvents.NewPlayer -= onNewPlayer;
                DeviceSettings.RecievedCountryCodeNetwork -= onCountry;
            }
        }

        [Fact]
        public void FetchLevelsGivesTheServerLevelsInLevelOrder()
        {
            StartWithPlayer();
            MonoSingleton<LevelManager>.Instance.FetchLevels();
            RunUntil(() => MonoSingleton<LevelManager>.Instance.GetLevels()?.Count == 3);

            List<PlinkoServerObject.Level> levels = MonoSingleton<LevelManager>.Instance.GetLevels();
            Assert.Equal(new[] { "First Drop", "Hazards", "Spinners" }, levels.Select(level => level.name));
            // All seven cell types, 0 to 6, appear somewhere across the three levels.
            Assert.Equal(Enumerable.Range(0, 7), levels.SelectMany(level => level.cells).Select(cell => cell.cellType).Distinct().OrderBy(type => type));
            Assert.Equal(90, levels[2].cells[0].rotationalSpeed);
        }

        [Fact]
        public void SettingsLandInPlinkoGameSettingsThroughTheMappings()
        {
            bool updated = false;
            Action onUpdated = () => updated = true;
            EvrarioEvents.GameSettingsUpdated += onUpdated;
            try
            {
                Start();
                RunUntil(() => PlinkoGameSettingsManager.Instance.HasSettings());
                Assert.True(updated);
            }
            finally
            {
                EvrarioEvents.GameSettingsUpdated -= onUpdated;
            }

            PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
            Assert.Equal(12, settings.cannonSettings.startBallsCount);
            Assert.Equal(3.5f, settings.ballSettings.explosiveRadius);
            Assert.Equal(new[] { 10, 30, 30, 20, 10 }, settings.pegSpawnSettings.pegSpawnChance);
            // probabilities[1] checks the second entry's turn list, so the nested arrays are
            // mapped in order.
            Assert.Equal(new[] { 0.1f, 0.3f, 0.5f, 0.3f, 0.2f, 0.2f, 0.3f }, settings.powerUpSettings.probabilities[1].turnProbabilities);
            Assert.Equal(45000, settings.adSettings.interstitialGlobalCooldown);
            Assert.False(settings.interstitialLocations[3].canShow);
            Assert.Equal(2, settings.noAdsProductNumber);
            Assert.Equal(0.5f, settings.xpSystemSettings.xpModifier);
            Assert.Equal("cannon", settings.xpSystemSettings.customiseSettings[1].customiseCategories);
            Assert.Equal("https://store.example/ios/plinko", settings.links.appstoreIOSURL);
            Assert.Equal(14400000, settings.inProgressPushNotificationInfos[0].timeInMilliSeconds);
        }

        [Fact]
        public void PostedScoresComeBackFromTheLeaderboard()
        {
            StartWithPlayer();
            Board board = new Board();
            LeaderboardServer leaderboard = new LeaderboardServer(board);
            leaderboard.PostLeaderboardData(120, "weekly");
            leaderboard.PostLeaderboardData(80, "weekly");
            leaderboard.GetLeaderboard("weekly");
            // Two posts, 120 then 80, leave one entry for the player at 120; the lower score does
            // not replace it.
            RunUntil(() => board.scores != null && board.scores.Count == 1 && board.scores[0].score == 120);
            Assert.Null(board.error);
        }

        [Fact]
        public void AFailedRequestReachesTheErrorCallback()
        {
            StartWithPlayer();
            // With the server gone both requests fail; error code 0 is what a failed connection
            // gives, and no success data is kept.
            m_server.Dispose();
            Board board = new Board();
            new LeaderboardServer(board).GetLeaderboard("weekly");
            Levels levels = new Levels();
            new LevelServer(levels).GetLevels();
            RunUntil(() => board.error != null && levels.error != null);
            Assert.Equal(0, (int)board.error["code"]);
            Assert.Null(board.scores);
            Assert.Null(levels.received);
        }

        [Fact]
        public void ACachedAnswerIsServedWithinItsTimeOut()
        {
            StartWithPlayer();
            Levels first = new Levels();
            new LevelServer(first).GetLevels();
            RunUntil(() => first.received != null);

            // The server is gone, so only the cache (5 s for levels) can answer.
            m_server.Dispose();
            Levels second = new Levels();
            new LevelServer(second).GetLevels();
            RunUntil(() => second.received != null);
            Assert.Equal(first.received.Select(level => level.objectID), second.received.Select(level => level.objectID));
        }

        [Fact]
        public void AnalyticsEventsReachTheServer()
        {
            StartWithPlayer();
            Handler.Initialize(PlinkoServer.Instance.AuthDetails.authPlayerId);
            Handler.LogEvent("level_start", new Hashtable { { "level", 3 } });
            // FlushSession sends the logged events now instead of waiting, so the test server
            // stores a batch.
            Handler.FlushSession();
            RunUntil(() => m_server.Store.All("analytics").Count > 0);
            // Events logged by earlier tests in this process may be sent with it.
            Assert.Contains("level_start", m_server.Store.All("analytics")[0]["events"].Select(e => (string)e["event"]));
        }

        [Fact]
        public void S3FilesAreFetchedFromTheExampleHost()
        {
            string config = null, challenges = null;
            S3Manager.RecievedGameSettingsDelegate onConfig = data => config = data;
            S3Manager.RecievedChallengesDelegate onChallenges = data => challenges = data;
            S3Manager.OnRecievedGameSettings += onConfig;
            S3Manager.OnRecievedChallenges += onChallenges;
            try
            {
                // Touch creates the S3Manager, which starts both downloads; the handlers were
                // added first so neither result is missed.
                S3Manager.Instance.Touch();
                RunUntil(() => config != null && challenges != null);
                Assert.Contains("\"pancake\"", config);
                Assert.Contains("\"b-first\"", challenges);
            }
            finally
            {
                S3Manager.OnRecievedGameSettings -= onConfig;
                S3Manager.OnRecievedChallenges -= onChallenges;
            }
        }
    }
}
