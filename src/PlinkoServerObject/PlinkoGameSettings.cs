/*
 * Server-driven game settings. PlinkoGameSettings and its nested ServerObjectBase classes each
 * bind server keys to fields in AddMappings, and their field initialisers give the values a fresh
 * object holds. PegSpawnerSettings also turns its settings into random rolls for peg count, value
 * doubling and peg value. PlinkoGameSettingsManager creates and returns the concrete settings
 * object, and PlinkoServer registers the settings and level types and sets the auth game id that
 * IsNewer compares against.
 */
using PlinkoServerObject;
using UnityEngine;
using AdSettings = PlinkoServerObject.GameSettings.AdSettings;
using IntersitialLocation = PlinkoServerObject.GameSettings.IntersitialLocation;

namespace PlinkoServerObject
{
	[System.Serializable]
	public class PlinkoGameSettings : EvrarioObjects.GameSettings
	{
		public bool isChallengeMainGameMode;
		public bool rateUsGoesToAppStore = true;

		public AdSettings adSettings = new AdSettings();
		public IntersitialLocation[] interstitialLocations;

		public int noAdsProductNumber;

		public CannonSettings cannonSettings = new CannonSettings();
        public BallSettings ballSettings = new BallSettings();
		public BasketSettings basketSettings = new BasketSettings();
        public PowerUpSettings powerUpSettings = new PowerUpSettings();
        public PegSpawnerSettings pegSpawnSettings = new PegSpawnerSettings();

        /// <summary>
        /// Base mappings come first, then one key per field. Keys mix snake_case and camelCase and
        /// differ from the field names, so renaming a field keeps its binding, but editing a key
        /// string changes which server entry the field is bound to.
        /// </summary>
        protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping<string>("gameID", () => gameID);
			AddMapping<bool>("isChallengeMainGameMode", () => isChallengeMainGameMode);
			AddMapping<CannonSettings>("cannon_settings", () => cannonSettings);
            AddMapping<BallSettings>("ball_settings", () => ballSettings);
            AddMapping<BasketSettings>("basket_settings", () => basketSettings);
            AddMapping<PegSpawnerSettings>("peg_spawner_settings", () => pegSpawnSettings);
            AddMapping<PowerUpSettings>("powerUpSettings", () => powerUpSettings);
			AddMapping<AdSettings>("ad_settings", () => adSettings);
			AddMapping<IntersitialLocation[]>("interstitialLocationSettings", () => interstitialLocations);
			AddMapping<bool>("rateUsGoesToAppStore", () => rateUsGoesToAppStore);
			AddMapping<int>("noAdsProductNumber", () => noAdsProductNumber);
		}

		public override bool IsNewer(Evrario.ServerObjectBase serverObjectBase)
		{
			// Settings whose gameID differs from the authenticated game id are never treated as
			// newer, whatever the base comparison says. PlinkoServer sets that id to pancake for
			// new auth players.
			if (gameID != Core.Utils.MonoSingleton<FenvaDex.FenvaDex>.Instance.AuthDetails.authGameId)
			{
				return false;
			}

			return base.IsNewer(serverObjectBase);
		}

        [System.Serializable]
        public class BallSettings : Evrario.ServerObjectBase
        {
            public float minimumValocitySqMagnitude = 0.0025f;
            public float applyHorizontalVelocityAsMinimum = 0.05f;
            public float explosiveRadius = 3.0f;

            protected override void AddMappings()
            {
                AddMapping<float>("minimum_velocity_sq_magnitude", () => minimumValocitySqMagnitude);
                AddMapping<float>("apply_horizontal_velocity_as_minimum", () => applyHorizontalVelocityAsMinimum);
                AddMapping<float>("explosive_radius", () => explosiveRadius);
            }
        }        

		[System.Serializable]
		public class BasketSettings : Evrario.ServerObjectBase
		{
			public int requiredCountDivisor = 5;
			public int turnsBetweenBonusBucketMin = 2;
			public int turnsBetweenBonusBucketMax = 3;
			public int bonusBucketRequiredCountDivisor = 10;
            public int xlBasketActiveTurns = 1;
            public int bumperBasketActiveTurns = 1;
            public int noBudge = 1;

            protected override void AddMappings()
			{
				AddMapping<int>("required_count_divisor", () => requiredCountDivisor);
				AddMapping<int>("turns_between_bonus_bucket_min", () => turnsBetweenBonusBucketMin);
				AddMapping<int>("turns_between_bonus_bucket_max", () => turnsBetweenBonusBucketMax);
				AddMapping<int>("bonus_bucket_required_count_divisor", () => bonusBucketRequiredCountDivisor);
                AddMapping<int>("xl_basket_active_turns", () => xlBasketActiveTurns);
                AddMapping<int>("bumper_basket_active_turns", () => bumperBasketActiveTurns);
                AddMapping<int>("no_budge", () => noBudge);
			}
		}

		[System.Serializable]
		public class CannonSettings : Evrario.ServerObjectBase
		{
			public int startBallsCount = 10;
			public int arcSimulationBounceStepLength = 8;
            public int explosiveActiveTurns = 1;
            public int extraAimActiveTurns = 1;
            public int laserActiveTurns = 1;
            public int shotgunActiveTurns = 1;

            public int extraAimBounces = 5;

            public int extraAimLineLength = 120;
            public int aimLineLength = 80;
			public int shotGunAimLineLength = 10;

			public float laserFireTime = 2.0f;

            protected override void AddMappings()
			{
				AddMapping<int>("start_balls_count", () => startBallsCount);
				AddMapping<int>("arc_simulation_bounce_step_length", () => arcSimulationBounceStepLength);
                AddMapping<int>("explosive_active_turns", () => explosiveActiveTurns);
                AddMapping<int>("extra_aim_active_turns", () => extraAimActiveTurns);
                AddMapping<int>("laser_active_turns", () => laserActiveTurns);
                AddMapping<int>("shotgun_active_turns", () => shotgunActiveTurns);
                AddMapping<float>("laser_fire_time", () => laserFireTime);
                AddMapping<int>("extra_aim_line_length", () => extraAimLineLength);
				AddMapping<int>("extra_aim_bounces", () => extraAimBounces);
				AddMapping<int>("aim_line_length", () => aimLineLength);
				AddMapping<int>("shotgun_aim_line_length", () => shotGunAimLineLength);
            }
		}

        [System.Serializable]
        public class PegSpawnerSettings : Evrario.ServerObjectBase
        {
            /// <summary>
            /// These are relative weights, not percentages: index i weighs the chance of spawning i
            /// + 1 pegs. The defaults sum to 114, so 10 in 114 rolls give one peg and 1 in 114
            /// gives seven.
            /// </summary>
            public int[] pegSpawnChance = new int[] { 10, 30, 30, 30, 10, 3, 1 };
            /// <summary>
            /// ShouldDoublePegValue compares this with a whole number from 0 to 99. So 0 never
            /// doubles, 100 or more always doubles, and 10.5 acts as 11 percent.
            /// </summary>
            public float percentChanceOfDoublePegValue = 10.0f;
            public float pegValueMultiplier = 0.07f;
            public int pegValueAddition = 15;
            public int pegValuePlusMinus = 2;
            public int pegDeathHeight = 7;
            public float shrinkPegSize = 7.0f;

            /// <summary>
            /// A single generator per instance, shared by the three roll methods.
            /// </summary>
            private System.Random m_random = new System.Random();

            protected override void AddMappings()
            {
                AddMapping<int[]>("peg_spawn_chance", () => pegSpawnChance);
                AddMapping<float>("percent_chance_of_double_peg_value", () => percentChanceOfDoublePegValue);
                AddMapping<float>("peg_value_multiplier", () => pegValueMultiplier);
                AddMapping<int>("peg_value_addition", () => pegValueAddition);
                AddMapping<int>("peg_value_plus_minus", () => pegValuePlusMinus);
                AddMapping<int>("peg_death_height", () => pegDeathHeight);
                AddMapping<float>("shrink_peg_size", () => shrinkPegSize);
            }

            /// <summary>
            /// Picks a count by cumulative weight. It draws a number from 0 to the total minus one,
            /// then returns one plus the first index whose running sum exceeds the draw. With the
            /// defaults, a draw of 9 returns 1, 10 returns 2 and 113 returns 7.
            /// </summary>
            public int GetPegsToSpawn()
            {                
                int totalChance = 0;
                foreach (int i in pegSpawnChance)
                {
                    totalChance += i;
                }

                // Next excludes its upper bound, so every draw is below totalChance. When the
                // total is positive, the final running sum always exceeds the draw and the loop
                // returns. A negative total makes Next throw.
                int randomValue = m_random.Next(0, totalChance);
                int chanceValue = 0;
                
                int index = 0;
                foreach (int i in pegSpawnChance)
                {
                    chanceValue += i;
                    if (chanceValue > randomValue)
                    {
                        return index + 1;
                    }

                    ++index;
                }

                // Reached only when totalChance is 0, from empty or all-zero weights. Next(0, 0)
                // returns 0, no running sum exceeds it, and the method logs an error and falls
                // back to one peg.
                Core.Debugging.Debugger.Error("GetPegsToSpawn() unable to find pegs to spawn");
                return 1;
            }

            public bool ShouldDoublePegValue()
            {
                int value = m_random.Next(0, 100);
                return percentChanceOfDoublePegValue > value;
            }

            /// <summary>
            /// The value grows with the square of level, is doubled on a roll, then is shifted by
            /// up to pegValuePlusMinus either way. Level 5 with defaults: ceil(0.07 * 25) = 2, plus
            /// 15 gives 17, or 34 when doubled. The jitter then gives 15 to 19 or 32 to 36.
            /// </summary>
            public int GetPegValue(int level)
            {
                int value = Mathf.CeilToInt(pegValueMultiplier * level * level) + pegValueAddition;
                // The doubling happens before the jitter, so the jitter is never doubled.
                value *= ShouldDoublePegValue()? 2 : 1;
                // The exclusive bound pegValuePlusMinus * 2 + 1 yields 0 to twice
                // pegValuePlusMinus inclusive. Subtracting pegValuePlusMinus on the next line
                // centres this on zero.
                int plusMinusValue = m_random.Next(0, pegValuePlusMinus * 2 + 1);
                value = value - pegValuePlusMinus + plusMinusValue;
                return value;
            }
        }
        
        [System.Serializable]
        public class PowerUpProbabilities : Evrario.ServerObjectBase
        {
            /// <summary>
            /// This has no initialiser, so it stays null until a value is assigned.
            /// </summary>
            public float[] turnProbabilities;
            protected override void AddMappings()
            {
                AddMapping<float[]>("turnProbabilities", () => turnProbabilities);
            }
        }

        [System.Serializable]
        public class PowerUpSettings : Evrario.ServerObjectBase
        {
            public bool useSpinner = true;
            public float randomTime = 3.0f;
            public int numberOfHighlightAnimations = 3;
            /// <summary>
            /// Bound to the server key probabilitiesNew, not probabilities.
            /// </summary>
            public PowerUpProbabilities[] probabilities;
            public bool allowRespin;
            public bool noAdForPowerupIfPurchasedNoAds;
            public bool alwaysOn;
            public int minRoundForPowerUpAlwaysOn = 3;

            protected override void AddMappings()
            {
                AddMapping<bool>("useSpinner", () => useSpinner);
                AddMapping<float>("randomTime", () => randomTime);
                AddMapping<int>("numberOfHighlightAnimations", () => numberOfHighlightAnimations);
                AddMapping<PowerUpProbabilities[]>("probabilitiesNew", () => probabilities);
                AddMapping<bool>("allowRespin", () => allowRespin);
                AddMapping<bool>("noAdForPowerupIfPurchasedNoAds", () => noAdForPowerupIfPurchasedNoAds);
                AddMapping<bool>("alwaysOn", () => alwaysOn);
                AddMapping<int>("minRoundForPowerUpAlwaysOn", () => minRoundForPowerUpAlwaysOn);
            }
        }
	}
}

public class PlinkoGameSettingsManager : Evrario.GameSettingsManager
{
	public static PlinkoGameSettingsManager Instance => GetTypedInstance<PlinkoGameSettingsManager>();

	public PlinkoGameSettingsManager() { }

	/// <summary>
	/// Supplies the concrete settings object. GetGameSettings casts m_gameSettings back to
	/// PlinkoGameSettings, which succeeds while it holds an object of that type.
	/// </summary>
	protected override void Initialize()
	{
		m_gameSettings = new PlinkoServerObject.PlinkoGameSettings();
	}

	public PlinkoServerObject.PlinkoGameSettings GetGameSettings()
	{
		return (PlinkoServerObject.PlinkoGameSettings)base.GetGameSettings();
	}
}

public class PlinkoServer : FenvaDex.FenvaDex
{
	public PlinkoServer() { }

	public static PlinkoServer Instance => GetTypedInstance<PlinkoServer>();

	public override void RegisterServerObjects()
	{
		base.RegisterServerObjects();

		// The base types are registered first, then the settings class under the name game and the
		// level class under pancake_level.
		Evrario.ServerObjectFactory.RegisterType<PlinkoServerObject.PlinkoGameSettings>("game");
		Evrario.ServerObjectFactory.RegisterType<PlinkoServerObject.Level>("pancake_level");
	}

	protected override void NewAuthPlayer()
	{
		base.NewAuthPlayer();
		// Assigned after base.NewAuthPlayer, so this value replaces anything the base set.
		// PlinkoGameSettings.IsNewer rejects settings whose gameID does not match it.
		AuthDetails.authGameId = "pancake";
	}
}
