/*
 * Tells the ServerObjectFactory which class to build for each kind of document the FenvaDex sends,
 * keyed by the kind's name string, on top of what the base Server registers.
 */
using Evrario;
using EvrarioObjects;

namespace FenvaDex {
    
    /// <summary>
    /// The FenvaDex platform server: the Server that the FenvaDex *Server classes talk to, which
    /// knows the platform's documents (players, high scores, game settings, the market's documents,
    /// cross-promotion).
    /// </summary>
    public class FenvaDex : Server {
        
        public override void RegisterServerObjects() {
            // Keeps the base Server's registrations before these are added.
            base.RegisterServerObjects();
            // Each name has to match the type string on the server's documents exactly; a kind not
            // listed here gets no class from this method.
            ServerObjectFactory.RegisterType<Player>("player");
            ServerObjectFactory.RegisterType<HighScoreObject>("highscore");
            ServerObjectFactory.RegisterType<GameSettings>("game");
            ServerObjectFactory.RegisterType<Product>("product");
            ServerObjectFactory.RegisterType<ProductSpecialOffer>("special_offer");
            ServerObjectFactory.RegisterType<Purchase>("purchase");
            ServerObjectFactory.RegisterType<Currency>("currency");
            ServerObjectFactory.RegisterType<Bank>("bank");
            ServerObjectFactory.RegisterType<Inventory>("inventory");
            ServerObjectFactory.RegisterType<InventoryItem>("inventory_item");
            ServerObjectFactory.RegisterType<InventoryCategory>("inventory_category");
            ServerObjectFactory.RegisterType<InventoryGroup>("inventory_group");
            ServerObjectFactory.RegisterType<ItemRarity>("item_rarity");
            ServerObjectFactory.RegisterType<GameStorage>("storage");
            ServerObjectFactory.RegisterType<CrossPromotionAd>("crosspromotion_ad");
            ServerObjectFactory.RegisterType<CrossPromotionLocationInfo>("crosspromotion_location");
        }
    }
}
