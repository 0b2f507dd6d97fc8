/*
 * Initialise fills the image and price and records the showing in SaveDataManager, mostly under
 * the offer's objectID. OnBuyPressed closes the popup with BOUGHT only after a successful
 * purchase, and OnClosePressed closes it with CLOSED.
 */
using Core.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Evrario.Market
{
	/// <summary>
	/// Shows a special offer: its image and the product's price, with a buy and a close button. Each
	/// showing is recorded for the offer's repeat count and cooldowns.
	/// </summary>
	public class SpecialOfferPopup : PopupBase
	{
		/// <summary>
		/// The result codes passed to Close, telling the popup's caller how it ended.
		/// </summary>
		public const int CLOSED = 0;
		public const int BOUGHT = 1;

		[SerializeField] private RawImage m_image;
		[SerializeField] private Text m_priceText;

		private ProductSpecialOffer m_offer;

		public void Initialise(ProductSpecialOffer offer, Texture2D texture)
		{
			m_offer = offer;
			m_image.texture = texture;
			Product product = ProductManager.Instance.GetProduct(offer.productCode);
			// An unknown product code leaves the price blank instead of failing.
			m_priceText.text = product != null ? product.localizedPrice : string.Empty;

			long now = Date.GetEpochTimeMills();
			// The count starts from 0 for a new offer, so the third showing stores 3.
			SaveDataManager.SetInt("repeat_shown_count", offer.objectID, SaveDataManager.GetInt("repeat_shown_count", offer.objectID, 0) + 1);
			SaveDataManager.SetLong("repeat_cooldown_last_shown_time", offer.objectID, now);
			SaveDataManager.SetInt("repeat_cooldown_boots_at_last_shown", offer.objectID, SaveDataManager.GetInt("boot_count", 0));
			SaveDataManager.SetInt("repeat_cooldown_sessions_at_last_shown", offer.objectID, SaveDataManager.GetInt("session_count", 0));
			// Unlike the keys above, this one is not per offer, so every offer's showing updates
			// it.
			SaveDataManager.SetLong("last_offer_time", now);
		}

		public void OnBuyPressed()
		{
			ProductManager.Instance.BuyProduct(m_offer.productCode, (product, result) =>
			{
				// Any other result leaves the popup open.
				if (result == ProductManager.PurchaseResult.SUCCESS)
				{
					Close(BOUGHT);
				}
			});
		}

		public void OnClosePressed()
		{
			Close(CLOSED);
		}
	}
}
