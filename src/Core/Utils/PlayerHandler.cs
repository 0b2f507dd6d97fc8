using System.Collections;
using Evrario;
using Evrario.Utils;
using EvrarioObjects;
using FenvaDex;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// The device's player on the game server. On the first start there is no saved auth, so a
    /// player is created (PlayerServer saves its auth) and EvrarioEvents.NewPlayer is raised; later
    /// starts fetch the saved player. A country code the server holds for the player is passed on.
    /// </summary>
    public class PlayerHandler : MonoSingleton<PlayerHandler>, PlayerServer.IDelegateCreate
    {
        private const float CREATE_RETRY_SECONDS = 30f;

        private PlayerServer m_playerServer;

        protected override void Init()
        {
            m_playerServer = new PlayerServer(this);
            FetchPlayer();
        }

        public bool HasAuthPlayer()
        {
            return !string.IsNullOrEmpty(Server.Instance.AuthDetails.authPlayerId);
        }

        private void FetchPlayer()
        {
            if (HasAuthPlayer())
            {
                m_playerServer.GetPlayer();
            }
            else
            {
                m_playerServer.CreatePlayer();
            }
        }

        public void PlayerCreated(Player player)
        {
            SetPlayer(player);
            EvrarioEvents.SendNewPlayerEvent(player);
        }

        public void SetPlayer(Player player)
        {
            if (player != null && !string.IsNullOrEmpty(player.countryCode))
            {
                MonoSingleton<DeviceSettingsManager>.Instance.Settings.SetCountryCodeNetwork(player.countryCode);
                EvrarioEvents.SendServerRecievedCountryCodeEvent();
            }
        }

        /// <summary>
        /// Without a player the game has no server data, so a failed creation is tried again.
        /// </summary>
        public void Error()
        {
            if (!HasAuthPlayer())
            {
                StartCoroutine(RetryCreate());
            }
        }

        private IEnumerator RetryCreate()
        {
            yield return new WaitForSecondsRealtime(CREATE_RETRY_SECONDS);
            FetchPlayer();
        }
    }
}
