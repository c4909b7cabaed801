/*
 * Wraps the game's siege event model and changes one answer: the list of engines a siege camp
 * starts with. Every other member goes to the base model, or to a private default model when none
 * is set. So hit chances, damage, construction, casualties and map visuals for unpacked engines
 * are whatever the base model gives for that engine type. The camp list is the base model's list
 * plus one engine for each packed item the main party carries. The extra engines are added only
 * when the main party is on the camp's besieging side. The roster counts are read while the list
 * is enumerated, so the result depends on whether the items are still carried at that moment.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;

namespace DRADATO.CarryableSiegeEngines
{
    internal sealed class CarryableSiegeEngineSiegeEventModel : SiegeEventModel
    {
        private readonly DefaultSiegeEventModel _fallback =
            new DefaultSiegeEventModel();

        /// <summary>
        /// Resolved on every call. The fallback is a separate instance that belongs to this model
        /// alone.
        /// </summary>
        private SiegeEventModel ActiveModel => BaseModel ?? _fallback;

        public override int GetSiegeEngineDestructionCasualties(
            SiegeEvent siegeEvent,
            BattleSideEnum side,
            SiegeEngineType destroyedSiegeEngine)
        {
            return ActiveModel.GetSiegeEngineDestructionCasualties(
                siegeEvent,
                side,
                destroyedSiegeEngine);
        }

        public override float GetCasualtyChance(
            MobileParty siegeParty,
            SiegeEvent siegeEvent,
            BattleSideEnum side)
        {
            return ActiveModel.GetCasualtyChance(siegeParty, siegeEvent, side);
        }

        public override int GetColleteralDamageCasualties(
            SiegeEngineType attackerSiegeEngine,
            MobileParty attackerParty)
        {
            return ActiveModel.GetColleteralDamageCasualties(
                attackerSiegeEngine,
                attackerParty);
        }

        public override float GetSiegeEngineHitChance(
            SiegeEngineType siegeEngineType,
            BattleSideEnum battleSide,
            SiegeBombardTargets target,
            Town town)
        {
            return ActiveModel.GetSiegeEngineHitChance(
                siegeEngineType,
                battleSide,
                target,
                town);
        }

        public override string GetSiegeEngineMapPrefabName(
            SiegeEngineType siegeEngineType,
            int wallLevel,
            BattleSideEnum side)
        {
            return ActiveModel.GetSiegeEngineMapPrefabName(
                siegeEngineType,
                wallLevel,
                side);
        }

        public override string GetSiegeEngineMapProjectilePrefabName(
            SiegeEngineType siegeEngineType)
        {
            return ActiveModel.GetSiegeEngineMapProjectilePrefabName(siegeEngineType);
        }

        public override string GetSiegeEngineMapReloadAnimationName(
            SiegeEngineType siegeEngineType,
            BattleSideEnum side)
        {
            return ActiveModel.GetSiegeEngineMapReloadAnimationName(
                siegeEngineType,
                side);
        }

        public override string GetSiegeEngineMapFireAnimationName(
            SiegeEngineType siegeEngineType,
            BattleSideEnum side)
        {
            return ActiveModel.GetSiegeEngineMapFireAnimationName(
                siegeEngineType,
                side);
        }

        public override sbyte GetSiegeEngineMapProjectileBoneIndex(
            SiegeEngineType siegeEngineType,
            BattleSideEnum side)
        {
            return ActiveModel.GetSiegeEngineMapProjectileBoneIndex(
                siegeEngineType,
                side);
        }

        public override float GetSiegeStrategyScore(
            SiegeEvent siege,
            BattleSideEnum side,
            SiegeStrategy strategy)
        {
            return ActiveModel.GetSiegeStrategyScore(siege, side, strategy);
        }

        public override float GetConstructionProgressPerHour(
            SiegeEngineType type,
            SiegeEvent siegeEvent,
            ISiegeEventSide side)
        {
            return ActiveModel.GetConstructionProgressPerHour(
                type,
                siegeEvent,
                side);
        }

        public override MobileParty GetEffectiveSiegePartyForSide(
            SiegeEvent siegeEvent,
            BattleSideEnum side)
        {
            return ActiveModel.GetEffectiveSiegePartyForSide(siegeEvent, side);
        }

        public override float GetAvailableManDayPower(ISiegeEventSide side)
        {
            return ActiveModel.GetAvailableManDayPower(side);
        }

        /// <summary>
        /// The engines offered for construction are not changed. Carried engines enter a siege only
        /// through the prebuilt camp list.
        /// </summary>
        public override IEnumerable<SiegeEngineType> GetAvailableAttackerRangedSiegeEngines(
            PartyBase party)
        {
            return ActiveModel.GetAvailableAttackerRangedSiegeEngines(party);
        }

        public override IEnumerable<SiegeEngineType> GetAvailableDefenderSiegeEngines(
            PartyBase party)
        {
            return ActiveModel.GetAvailableDefenderSiegeEngines(party);
        }

        public override IEnumerable<SiegeEngineType> GetAvailableAttackerRamSiegeEngines(
            PartyBase party)
        {
            return ActiveModel.GetAvailableAttackerRamSiegeEngines(party);
        }

        public override IEnumerable<SiegeEngineType> GetAvailableAttackerTowerSiegeEngines(
            PartyBase party)
        {
            return ActiveModel.GetAvailableAttackerTowerSiegeEngines(party);
        }

        /// <summary>
        /// A settlement's prebuilt engines are not changed, so carried engines never join the
        /// defending side.
        /// </summary>
        public override IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSettlement(
            Settlement settlement)
        {
            return ActiveModel.GetPrebuiltSiegeEnginesOfSettlement(settlement);
        }

        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates it. The base list always comes
        /// first, even when camp is null. If the base model yields one engine and the player
        /// carries two packed ballistas and one packed catapult, the result is that engine, then
        /// ballista, ballista, catapult.
        /// </summary>
        public override IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSiegeCamp(
            BesiegerCamp camp)
        {
            foreach (SiegeEngineType siegeEngine in
                ActiveModel.GetPrebuiltSiegeEnginesOfSiegeCamp(camp))
            {
                yield return siegeEngine;
            }

            // Camps that do not have the main party as a besieger get only the base list, so other
            // lords' sieges are unaffected.
            if (camp == null ||
                MobileParty.MainParty == null ||
                !camp.IsBesiegerSideParty(MobileParty.MainParty))
            {
                yield break;
            }

            // Items are only read here, not removed. The behavior removes them when the siege
            // event starts.
            foreach (SiegeEngineType siegeEngine in
                CarryableSiegeEngineCatalog.GetCarriedSiegeEngines(MobileParty.MainParty))
            {
                yield return siegeEngine;
            }
        }

        /// <summary>
        /// An unpacked engine gets the same hit points as a normally built engine of its type,
        /// because this call is forwarded.
        /// </summary>
        public override float GetSiegeEngineHitPoints(
            SiegeEvent siegeEvent,
            SiegeEngineType siegeEngine,
            BattleSideEnum battleSide)
        {
            return ActiveModel.GetSiegeEngineHitPoints(
                siegeEvent,
                siegeEngine,
                battleSide);
        }

        public override int GetRangedSiegeEngineReloadTime(
            SiegeEvent siegeEvent,
            BattleSideEnum side,
            SiegeEngineType siegeEngine)
        {
            return ActiveModel.GetRangedSiegeEngineReloadTime(
                siegeEvent,
                side,
                siegeEngine);
        }

        /// <summary>
        /// Damage is forwarded as well, so an unpacked engine strikes exactly like a built one of
        /// the same type.
        /// </summary>
        public override float GetSiegeEngineDamage(
            SiegeEvent siegeEvent,
            BattleSideEnum battleSide,
            SiegeEngineType siegeEngine,
            SiegeBombardTargets target)
        {
            return ActiveModel.GetSiegeEngineDamage(
                siegeEvent,
                battleSide,
                siegeEngine,
                target);
        }

        public override FlattenedTroopRoster GetPriorityTroopsForSallyOutAmbush()
        {
            return ActiveModel.GetPriorityTroopsForSallyOutAmbush();
        }
    }
}
