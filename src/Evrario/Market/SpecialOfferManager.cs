/*
 * Chooses which special offer, if any, to show as a popup at a named location, and keeps the saved
 * counters its rules compare against. SetSpecialOffers stores the offer list and starts image
 * downloads; the finished textures land in a dictionary keyed by offer objectID. An offer that has
 * an image URL only becomes eligible once its texture has arrived. Init counts boots and records
 * the install time, and OnApplicationPause counts sessions and records when each one starts.
 * CanShow and TryShow run the same search, which returns the first offer in list order that passes
 * the purchase, location, repeat, cooldown and trigger checks.
 */
using Core.Debugging;
using Core.Utils;
using EvrarioObjects;
using System.Collections.Generic;
using UnityEngine;

namespace Evrario.Market
{
	public class SpecialOfferManager : MonoSingleton<SpecialOfferManager>
	{
		/// <summary>
		/// These strings are used both as trigger conditionType values and, for boot and session
		/// counts, as the SaveDataManager keys of the counters.
		/// </summary>
		private const string TRIGGER_TYPE_SESSION_COUNT = "session_count";
		private const string TRIGGER_TYPE_BOOT_COUNT = "boot_count";
		private const string TRIGGER_TYPE_TIME_SINCE_INSTALL = "time_since_install";
		private const string TRIGGER_TYPE_TIME_SINCE_SESSION_START = "time_since_session_start";
		private const string TRIGGER_TYPE_TIME_SINCE_LAST_OFFER = "time_since_last_offer";

		/// <summary>
		/// List order matters, because the search returns the first offer that passes.
		/// </summary>
		private List<ProductSpecialOffer> m_specialOffers = new List<ProductSpecialOffer>();
		/// <summary>
		/// Keyed by offer objectID and filled as downloads complete. Entries from an earlier offer
		/// list are not removed when a new list is set.
		/// </summary>
		private Dictionary<string, Texture2D> m_specialOfferTextures = new Dictionary<string, Texture2D>();

		protected override void Init()
		{
			// A stored value of 0 means nothing has been saved yet, so the install time is written
			// once and later boots keep it.
			if (SaveDataManager.GetLong("install_time", 0L) == 0L)
			{
				SaveDataManager.SetLong("install_time", Date.GetEpochTimeMills());
			}

			// Each Init adds one boot. The boot_count trigger and the boot cooldown both read this
			// counter.
			int bootCount = SaveDataManager.GetInt(TRIGGER_TYPE_BOOT_COUNT, 0);
			SaveDataManager.SetInt(TRIGGER_TYPE_BOOT_COUNT, bootCount + 1);
		}

		public void SetSpecialOffers(List<ProductSpecialOffer> specials)
		{
			m_specialOffers = specials;

			// Images load asynchronously, so offers that need one cannot be shown until their
			// download finishes.
			LoadImages();
		}

		private void LoadImages()
		{
			Debugger.Log("LoadImages()");

			foreach (ProductSpecialOffer eachOffer in m_specialOffers)
			{
				// Offers without an image URL are eligible with no texture at all.
				if (string.IsNullOrEmpty(eachOffer.imageURL))
				{
					Debugger.Log("LoadImages() Empty image url for special offer: " + eachOffer.objectID);
					continue;
				}

				LoadImage(eachOffer);
			}
		}

		private void AddImageForID(string id, Texture2D texture)
		{
			Debugger.Log("AddImageForID() id: " + id);

			// Add or replace
			if (m_specialOfferTextures.ContainsKey(id))
			{
				m_specialOfferTextures[id] = texture;
			}
			else
			{
				m_specialOfferTextures.Add(id, texture);
			}
		}

		private void LoadImage(ProductSpecialOffer specialOffer)
		{
			// The offer's imageURL is treated as a path and appended to a fixed host prefix.
			string imageURL = "specialoffers-cdn.example/" + specialOffer.imageURL;
			Debugger.Log("LoadImage() imageUrl: " + imageURL);

			// A failed download is only logged, so that offer's texture never arrives and it stays
			// ineligible.
			WebImage.Request(imageURL, (downloadedImage) =>
			{
				// The texture is stored under the objectID captured from this offer, which is what
				// the search looks up.
				this.AddImageForID(specialOffer.objectID, downloadedImage.texture);
			},
			(reason) =>
			{
				Debugger.Log("LoadImages() failed for: " + specialOffer.objectID + ", reason: " + reason);
			},
			null, GetInstanceID().ToString());
		}

		public bool CanShowSpecialOfferAtLocation(string location)
		{
			// Any active popup blocks offers, so this check has no side effects and never opens a
			// second popup.
			if (!PopupBase.IsTherePopupActive())
			{
				ProductSpecialOffer specialOffer = FindValidSpecialOfferAtLocation(location);
				return specialOffer != null;
			}
			return false;
		}

		public bool TryShowSpecialOfferAtLocation(string location)
		{
			if (!PopupBase.IsTherePopupActive())
			{
				ProductSpecialOffer specialOffer = FindValidSpecialOfferAtLocation(location);

				if (specialOffer != null)
				{
					Texture2D texture = null;
					// The texture is null for offers that have no image URL.
					if (!string.IsNullOrEmpty(specialOffer.imageURL) && m_specialOfferTextures.ContainsKey(specialOffer.objectID))
					{
						texture = m_specialOfferTextures[specialOffer.objectID];
					}

					PopupBase.ShowPopup<SpecialOfferPopup>(
						"Prefabs/Popups/SpecialOfferPopup",
						PopupClosed)
							.Initialise(specialOffer, texture);

					return true;
				}
			}

			return false;
		}

		private ProductSpecialOffer FindValidSpecialOfferAtLocation(string location)
		{
			Debugger.Log("FindValidSpecialOfferAtLocation() location: " + location);

			// With no network, no offer is ever returned.
			bool hasInternetAccess = Application.internetReachability != NetworkReachability.NotReachable;
			Debugger.Log("hasInternetAccess: " + hasInternetAccess);
			if (hasInternetAccess)
			{
				foreach (ProductSpecialOffer specialOffer in m_specialOffers)
				{
					Debugger.Log("starting to check specialOffer: " + specialOffer.objectID);
					bool purchasedProduct = false;
					// If the old product was bought, the current product is not checked. A code
					// that ProductManager does not know counts as not purchased.
					if (!string.IsNullOrEmpty(specialOffer.oldProductCode))
					{
						Product productToCheck = ProductManager.Instance.GetProduct(specialOffer.oldProductCode);
						if (productToCheck != null)
						{
							purchasedProduct = InventoryItemManager.Instance.HasPurchasedProduct(productToCheck);
							Debugger.Log("purchasedProduct: " + purchasedProduct + " productCode: " + productToCheck.code);
						}
					}
					if (!purchasedProduct && !string.IsNullOrEmpty(specialOffer.productCode))
					{
						Product productToCheck = ProductManager.Instance.GetProduct(specialOffer.productCode);
						if (productToCheck != null)
						{
							purchasedProduct = InventoryItemManager.Instance.HasPurchasedProduct(productToCheck);
							Debugger.Log("purchasedProduct: " + purchasedProduct + " productCode: " + productToCheck.code);
						}
					}

					if (!purchasedProduct)
					{
						// A null or empty locations array allows the offer at every location.
						bool hasLocation = specialOffer.locations == null || specialOffer.locations.Length == 0;

						if (!hasLocation)
						{
							foreach (string eachLocation in specialOffer.locations)
							{
								if (location == eachLocation)
								{
									hasLocation = true;
									break;
								}
							}
						}

						Debugger.Log("hasLocation: " + hasLocation);

						if (hasLocation)
						{
							if (string.IsNullOrEmpty(specialOffer.imageURL) || m_specialOfferTextures.ContainsKey(specialOffer.objectID))
							{
								int repeatShownCount = SaveDataManager.GetInt("repeat_shown_count", specialOffer.objectID, 0);
								Debugger.Log("repeatCount: " + specialOffer.repeatCount + ", REPEAT_SHOWN_COUNT: " + repeatShownCount);

								// A repeatCount of -1 means unlimited repeats. Otherwise the offer
								// passes while the shown count is no more than repeatCount; for
								// example, repeatCount 2 passes at shown counts 0, 1 and 2.
								if (specialOffer.repeatCount == -1 || specialOffer.repeatCount >= repeatShownCount)
								{
									// An offer that has never been shown skips all three
									// cooldowns.
									bool repeatCheckPass = repeatShownCount == 0;

									if (!repeatCheckPass)
									{
										// Times are in milliseconds. If no time was saved the
										// default is 0, so the difference is the full epoch time
										// and passes.
										long lastShown = Date.GetEpochTimeMills() - SaveDataManager.GetLong("repeat_cooldown_last_shown_time", specialOffer.objectID, 0L);
										Debugger.Log("repeat cooldownTimer: " + specialOffer.cooldownTimer + ", REPEAT_COOLDOWN_LAST_SHOWN_TIME diff: " + lastShown);

										if (lastShown >= specialOffer.cooldownTimer)
										{
											// Boots since the offer was last shown, found by
											// subtracting the stored boot count from the current
											// one. Time, boot and session cooldowns must all hold,
											// checked in that order.
											int lastShownBoots = SaveDataManager.GetInt(TRIGGER_TYPE_BOOT_COUNT, 0) - SaveDataManager.GetInt("repeat_cooldown_boots_at_last_shown", specialOffer.objectID, 0);
											Debugger.Log("repeat cooldownBoots: " + specialOffer.cooldownBoots + ", REPEAT_COOLDOWN_BOOTS_AT_LAST_SHOWN diff: " + lastShownBoots);

											if (lastShownBoots >= specialOffer.cooldownBoots)
											{
												int lastShownSessions = SaveDataManager.GetInt(TRIGGER_TYPE_SESSION_COUNT, 0) - SaveDataManager.GetInt("repeat_cooldown_sessions_at_last_shown", specialOffer.objectID, 0);
												Debugger.Log("repeat cooldownSessions: " + specialOffer.cooldownSessions + ", REPEAT_COOLDOWN_SESSIONS_AT_LAST_SHOWN diff: " + lastShownSessions);

												if (lastShownSessions >= specialOffer.cooldownSessions)
												{
													repeatCheckPass = true;
												}
											}
										}
									}

									if (repeatCheckPass)
									{
										Debugger.Log("FindValidSpecialOfferAtLocation() - repeat checks pass for: " + specialOffer.objectID);
										// This starts false, so an offer with an empty triggers
										// list is never returned. A trigger with an unknown or
										// empty conditionType leaves the previous result
										// unchanged.
										bool triggerPass = false;
										foreach (ProductSpecialOffer.Trigger trigger in specialOffer.triggers)
										{
											if (!string.IsNullOrEmpty(trigger.conditionType))
											{
												switch (trigger.conditionType)
												{
													case TRIGGER_TYPE_BOOT_COUNT:
													{
														int bootCount = SaveDataManager.GetInt(TRIGGER_TYPE_BOOT_COUNT, 0);
														Debugger.Log("trigger TRIGGER_TYPE_BOOT_COUNT value: " + trigger.value + ", BOOT_COUNT: " + bootCount);
														// For example, a trigger value of 3 passes from the
														// third boot onward.
														triggerPass = bootCount >= trigger.value;
													}
													break;

													case TRIGGER_TYPE_SESSION_COUNT:
													{
														int sessionCount = SaveDataManager.GetInt(TRIGGER_TYPE_SESSION_COUNT, 0);
														Debugger.Log("trigger TRIGGER_TYPE_SESSION_COUNT value: " + trigger.value + ", SESSION_COUNT: " + sessionCount);
														triggerPass = sessionCount >= trigger.value;
													}
													break;

													case TRIGGER_TYPE_TIME_SINCE_INSTALL:
													{
														// This elapsed time is in milliseconds, so
														// trigger.value is compared as milliseconds too.
														long triggerTime = Date.GetEpochTimeMills() - SaveDataManager.GetLong("install_time", 0L);
														Debugger.Log("trigger TRIGGER_TYPE_TIME_SINCE_INSTALL value: " + trigger.value + ", INSTALL_TIME diff: " + triggerTime);
														triggerPass = triggerTime >= trigger.value;
													}
													break;

													case TRIGGER_TYPE_TIME_SINCE_LAST_OFFER:
													{
														// If last_offer_time was never saved, the difference
														// is the full epoch time and the trigger passes.
														long triggerTime = Date.GetEpochTimeMills() - SaveDataManager.GetLong("last_offer_time", 0L);
														Debugger.Log("trigger TRIGGER_TYPE_TIME_SINCE_LAST_OFFER value: " + trigger.value + ", LAST_OFFER_TIME diff: " + triggerTime);
														triggerPass = triggerTime >= trigger.value;
													}
													break;

													case TRIGGER_TYPE_TIME_SINCE_SESSION_START:
													{
														long triggerTime = Date.GetEpochTimeMills() - SaveDataManager.GetLong("session_start_time", 0L);
														Debugger.Log("trigger TRIGGER_TYPE_TIME_SINCE_SESSION_START value: " + trigger.value + ", SESSION_START_TIME diff: " + triggerTime);
														triggerPass = triggerTime >= trigger.value;
													}
													break;
												}
											}

											// The first failing trigger stops the loop and rejects
											// the offer.
											if (!triggerPass)
											{
												break;
											}
										}

										if (triggerPass)
										{
											Debugger.Log("found specialOffer");
											// Later offers are not examined once one passes.
											return specialOffer;
										}
									}
								}
							}
							else
							{
								Debugger.Log("do not have image: " + specialOffer.imageURL);
							}
						}
					}
				}
			}

			return null;
		}

		public void OnApplicationPause(bool paused)
		{
			// Only a resume (paused == false) counts as a new session. It also resets the start
			// time that the time_since_session_start trigger measures from.
			if (!paused)
			{
				int sessionCount = SaveDataManager.GetInt(TRIGGER_TYPE_SESSION_COUNT, 0);
				SaveDataManager.SetInt(TRIGGER_TYPE_SESSION_COUNT, sessionCount + 1);

				long timeMilliSecs = Date.GetEpochTimeMills();
				SaveDataManager.SetLong("session_start_time", timeMilliSecs);
			}
		}

		/// <summary>
		/// Closing the popup changes no state here, and the action value is ignored.
		/// </summary>
		private void PopupClosed(int action)
		{
		}
	}
}
