using Evrario;
using EvrarioObjects;

namespace FenvaDex {
    
    /// <summary>
    /// The FenvaDex platform server: the Server that the FenvaDex *Server classes talk to, which
    /// knows the platform's documents (players, high scores, game settings, cross-promotion).
    /// </summary>
    public class FenvaDex : Server {
        
        public override void RegisterServerObjects() {
            base.RegisterServerObjects();
            ServerObjectFactory.RegisterType<Player>("player");
            ServerObjectFactory.RegisterType<HighScoreObject>("highscore");
            ServerObjectFactory.RegisterType<GameSettings>("game");
            ServerObjectFactory.RegisterType<GameStorage>("storage");
            ServerObjectFactory.RegisterType<CrossPromotionAd>("crosspromotion_ad");
            ServerObjectFactory.RegisterType<CrossPromotionLocationInfo>("crosspromotion_location");
        }
    }
}
