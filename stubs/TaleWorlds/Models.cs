/*
 * Stand-in for the game's model bases (…ComponentInterfaces) and its default models
 * (…GameComponents). Each base member gives the default model's plain answer. Not the game's code.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class PartySpeedModel : GameModel<PartySpeedModel>
    {
        /// <summary>
        /// Here the base class gives fixed answers such as a speed of 5; in the game these members
        /// are abstract and the default models compute them.
        /// </summary>
        public virtual float BaseSpeed => 5f;

        public virtual float MinimumSpeed => 1f;

        public virtual int GetSkeletalCrewCount(MobileParty party) => 0;

        public virtual ExplainedNumber CalculateBaseSpeed(
            MobileParty party,
            bool includeDescriptions = false,
            int additionalTroopOnFootCount = 0,
            int additionalTroopOnHorseCount = 0)
        {
            return new ExplainedNumber(BaseSpeed, includeDescriptions, new TextObject("{=!}Base speed"));
        }

        public virtual ExplainedNumber CalculateFinalSpeed(MobileParty mobileParty, ExplainedNumber finalSpeed) => finalSpeed;
    }

    public abstract class SiegeEventModel : GameModel<SiegeEventModel>
    {
        public virtual int GetSiegeEngineDestructionCasualties(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType destroyedSiegeEngine) => 0;

        public virtual float GetCasualtyChance(MobileParty siegeParty, SiegeEvent siegeEvent, BattleSideEnum side) => 0f;

        public virtual int GetColleteralDamageCasualties(SiegeEngineType attackerSiegeEngine, MobileParty attackerParty) => 0;

        public virtual float GetSiegeEngineHitChance(SiegeEngineType siegeEngineType, BattleSideEnum battleSide, SiegeBombardTargets target, Town town) => 0f;

        public virtual string GetSiegeEngineMapPrefabName(SiegeEngineType siegeEngineType, int wallLevel, BattleSideEnum side) => null;

        public virtual string GetSiegeEngineMapProjectilePrefabName(SiegeEngineType siegeEngineType) => null;

        public virtual string GetSiegeEngineMapReloadAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side) => null;

        public virtual string GetSiegeEngineMapFireAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side) => null;

        public virtual sbyte GetSiegeEngineMapProjectileBoneIndex(SiegeEngineType siegeEngineType, BattleSideEnum side) => 0;

        public virtual float GetSiegeStrategyScore(SiegeEvent siege, BattleSideEnum side, SiegeStrategy strategy) => 0f;

        public virtual float GetConstructionProgressPerHour(SiegeEngineType type, SiegeEvent siegeEvent, ISiegeEventSide side) => 0f;

        public virtual MobileParty GetEffectiveSiegePartyForSide(SiegeEvent siegeEvent, BattleSideEnum side) => null;

        public virtual float GetAvailableManDayPower(ISiegeEventSide side) => 0f;

        public virtual IEnumerable<SiegeEngineType> GetAvailableAttackerRangedSiegeEngines(PartyBase party) => new SiegeEngineType[0];

        public virtual IEnumerable<SiegeEngineType> GetAvailableDefenderSiegeEngines(PartyBase party) => new SiegeEngineType[0];

        public virtual IEnumerable<SiegeEngineType> GetAvailableAttackerRamSiegeEngines(PartyBase party) => new SiegeEngineType[0];

        public virtual IEnumerable<SiegeEngineType> GetAvailableAttackerTowerSiegeEngines(PartyBase party) => new SiegeEngineType[0];

        public virtual IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSettlement(Settlement settlement) => new SiegeEngineType[0];

        public virtual IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSiegeCamp(BesiegerCamp camp) => new SiegeEngineType[0];

        public virtual float GetSiegeEngineHitPoints(SiegeEvent siegeEvent, SiegeEngineType siegeEngine, BattleSideEnum battleSide) => 100f;

        public virtual int GetRangedSiegeEngineReloadTime(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType siegeEngine) => 0;

        public virtual float GetSiegeEngineDamage(SiegeEvent siegeEvent, BattleSideEnum battleSide, SiegeEngineType siegeEngine, SiegeBombardTargets target) => 0f;

        public virtual FlattenedTroopRoster GetPriorityTroopsForSallyOutAmbush() => null;
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    /// <summary>
    /// This default model adds nothing to its base's fixed answers, unlike the game's, which weighs
    /// the party's troops, cargo and more.
    /// </summary>
    public sealed class DefaultPartySpeedCalculatingModel : ComponentInterfaces.PartySpeedModel
    {
    }

    /// <summary>
    /// Likewise empty, so every siege model answer is the base's, including no prebuilt engines for
    /// a siege camp.
    /// </summary>
    public sealed class DefaultSiegeEventModel : ComponentInterfaces.SiegeEventModel
    {
    }
}
