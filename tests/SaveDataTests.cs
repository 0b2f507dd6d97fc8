/*
 * Checks how SaveDataManager keeps values in named buckets. Each bucket is written as one
 * PlayerPrefs string and read back after a simulated relaunch. Older single-blob data is moved
 * into the buckets. Saves can be blocked. Save(true) also sends some buckets to the server, and a
 * later LoadFromServer fills them on another device without lowering a larger local bank amount.
 */
using System;
using System.IO;
using Core;
using Core.Utils;
using Core.XP;
using Evrario;
using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    public class SaveDataTests : ServerTest
    {
        /// <summary>
        /// A new start of the app on the same device: objects gone, PlayerPrefs read again from the file.
        /// </summary>
        private static void Relaunch()
        {
            // Quit delivers the quit message, so anything saved on quit is written before Reset
            // drops the objects and reloads PlayerPrefs from the file.
            Engine.Quit();
            Engine.Reset();
        }

        [Fact]
        public void ValuesAreKeptPerBucketOnDiskAndReadBackOnTheNextStart()
        {
            StartWithPlayer();
            SaveDataManager.SetInt(BucketXP.EXPERIENCE, 42);
            // 5000000000 is above the int range, so reading it back unchanged shows the long is
            // not cut to 32 bits; "0" is a sub-key joined to the bank key.
            SaveDataManager.SetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "0", 5000000000L);
            SaveDataManager.SetString("key_no_bucket_claims", "kept");
            MonoSingleton<SaveDataManager>.Instance.Save(false);

            // Each bucket is one PlayerPrefs string holding its keys, so a key name found inside
            // the string shows which bucket received it.
            Assert.Contains("experience", PlayerPrefs.GetString("BUCKET_XP"));
            Assert.Contains("key_no_bucket_claims", PlayerPrefs.GetString("BUCKET_DEFAULT"));

            Relaunch();
            Assert.Equal(42, SaveDataManager.GetInt(BucketXP.EXPERIENCE));
            Assert.Equal(5000000000L, SaveDataManager.GetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "0"));
            Assert.Equal("kept", SaveDataManager.GetString("key_no_bucket_claims", null));
            // A long not stored yet reads as the default asked for.
            Assert.Equal(7L, SaveDataManager.GetLong("install_time", 7));
            // The same bank key with sub-key "1" is a separate entry that was never set, so it
            // also yields the default.
            Assert.Equal(7L, SaveDataManager.GetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "1", 7));
        }

        [Fact]
        public void WhatSaveHelpersSetIsSavedWhenTheAppGoesToTheBackgroundAndReadOnTheNextStart()
        {
            new Host.GameHost().BuildScene();
            RunUntil(() => PlayerHandler.Instance.HasAuthPlayer());
            MonoSingleton<SaveHelpers>.Instance.SetHighestEndlessLevel(9);
            Engine.Pause(true);

            // The system ends the app in the background: no quit message, nothing else saved.
            Engine.Reset();
            Assert.Equal(9, MonoSingleton<SaveHelpers>.Instance.GetHighestEndlessLevel());
        }

        [Fact]
        public void TheLegacyBlobIsMovedIntoTheBucketsAndRemoved()
        {
            // Nothing calls a migration step here: the first GetInt reads the old blob, and its
            // keys land in their buckets.
            PlayerPrefs.SetString("saveDataDisk", "{\"experience\": 7, \"level\": 3, \"bank_currency_ammount0\": 250}");
            PlayerPrefs.SetString("install_time", "1234");
            Assert.Equal(7, SaveDataManager.GetInt(BucketXP.EXPERIENCE));
            Assert.Equal(3, SaveDataManager.GetInt(BucketXP.LEVEL));
            // Older installs kept a long as a number, or in PlayerPrefs.
            Assert.Equal(250L, SaveDataManager.GetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "0"));
            // install_time is read from its own PlayerPrefs string "1234" when no bucket holds it.
            Assert.Equal(1234L, SaveDataManager.GetLong("install_time"));
            Assert.False(PlayerPrefs.HasKey("saveDataDisk"));
        }

        [Fact]
        public void NothingIsWrittenWhileSavingIsBlocked()
        {
            SaveDataManager.SetInt(BucketXP.EXPERIENCE, 9);
            // DontSave is static, so the flag set after SetInt still stops the Save that follows;
            // after the relaunch the value reads as the default 0.
            SaveDataManager.DontSave = true;
            MonoSingleton<SaveDataManager>.Instance.Save(false);
            Relaunch();
            Assert.Equal(0, SaveDataManager.GetInt(BucketXP.EXPERIENCE));
        }

        [Fact]
        public void ACloudBucketIsWrittenToTheServerAndReadBackOnAFreshDevice()
        {
            StartWithPlayer();
            SaveDataManager.SetInt(BucketXP.EXPERIENCE, 55);
            SaveDataManager.SetInt(BucketAds.ADS_WATCHED, 4);
            // Save(true) sends buckets to the server, but the asserts show only BUCKET_XP is
            // stored there while BUCKET_ADS stays on the device.
            MonoSingleton<SaveDataManager>.Instance.Save(true);
            RunUntil(() => m_server.Store.All("storage").Exists(d => (string)d["storageKey"] == "BUCKET_XP"));
            Assert.DoesNotContain(m_server.Store.All("storage"), d => (string)d["storageKey"] == "BUCKET_ADS");

            // The same player signs in on a new device: only the auth is there.
            string playerId = Server.Instance.AuthDetails.authPlayerId, token = Server.Instance.AuthDetails.authToken;
            Engine.Reset();
            // The new data path gives an empty PlayerPrefs file, so only the two auth values set
            // next are present before the load.
            Environment.SetEnvironmentVariable("PLINKO_DATA_PATH", Path.Combine(DataPath, "new-device"));
            PlayerPrefs.SetString("auth_player_id", playerId);
            PlayerPrefs.SetString("auth_token", token);
            bool loaded = false;
            // Touch creates the manager instance so it can be cast and asked to load from the
            // server.
            MonoSingleton<SaveDataManager>.Instance.Touch();
            ((Evrario.Utils.EvrarioSaveDataManager)MonoSingleton<SaveDataManager>.Instance).LoadFromServer(() => loaded = true);
            RunUntil(() => loaded);
            Assert.Equal(55, SaveDataManager.GetInt(BucketXP.EXPERIENCE));
            // ADS_WATCHED was never sent, so the fresh device reads the default 0 instead of 4.
            Assert.Equal(0, SaveDataManager.GetInt(BucketAds.ADS_WATCHED));
        }

        [Fact]
        public void TheServerBankAmountDoesNotLowerAGreaterLocalOne()
        {
            StartWithPlayer();
            SaveDataManager.SetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "0", 300);
            MonoSingleton<SaveDataManager>.Instance.Save(true);
            RunUntil(() => m_server.Store.All("storage").Exists(d => (string)d["storageKey"] == "BUCKET_BANK"));
            SaveDataManager.SetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "0", 500);
            SaveDataManager.SetInt(BucketXP.EXPERIENCE, 1);
            bool loaded = false;
            ((Evrario.Utils.EvrarioSaveDataManager)MonoSingleton<SaveDataManager>.Instance).LoadFromServer(() => loaded = true);
            RunUntil(() => loaded);
            // The server holds 300 and the device 500; after the load the larger local 500 is
            // kept.
            Assert.Equal(500, SaveDataManager.GetLong(BucketBank.BANK_CURRENCY_AMMOUNT, "0"));
        }
    }
}
