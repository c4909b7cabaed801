/*
 * Describes each packed siege engine the workshop sells, and counts how many of them a party
 * carries. Each definition pairs an inventory item with the siege engine type it becomes, a build
 * cost and a speed penalty per item. Both ids are looked up by string through the object manager
 * on every access, so nothing is cached and a missing id gives null. The counting helpers read the
 * party's item roster directly, so the speed model, the siege camp model and the unpack step all
 * work from the same numbers.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;

namespace DRADATO.CarryableSiegeEngines
{
    /// <summary>
    /// One purchasable packed engine. Its ids are resolved only when Item or SiegeEngineType is
    /// read.
    /// </summary>
    internal sealed class CarryableSiegeEngineDefinition
    {
        internal CarryableSiegeEngineDefinition(
            string itemId,
            string siegeEngineId,
            string menuName,
            int buildCost,
            float speedPenalty)
        {
            ItemId = itemId;
            SiegeEngineId = siegeEngineId;
            MenuName = menuName;
            BuildCost = buildCost;
            SpeedPenalty = speedPenalty;
        }

        internal string ItemId { get; }
        internal string SiegeEngineId { get; }
        internal string MenuName { get; }
        internal int BuildCost { get; }
        internal float SpeedPenalty { get; }

        /// <summary>
        /// Looked up again on every read. Callers treat null as data that failed to load, and they
        /// disable or skip that entry.
        /// </summary>
        internal ItemObject Item => CarryableSiegeEngineCatalog.GetItem(ItemId);
        internal SiegeEngineType SiegeEngineType => CarryableSiegeEngineCatalog.GetSiegeEngineType(SiegeEngineId);
    }

    internal static class CarryableSiegeEngineCatalog
    {
        /// <summary>
        /// This order sets the order of the workshop's build options and the order in which carried
        /// engines are added to a siege camp. Each item id has to match an item in the module data,
        /// and each engine id has to match an existing siege engine type.
        /// </summary>
        internal static readonly CarryableSiegeEngineDefinition[] Definitions =
        {
            new CarryableSiegeEngineDefinition(
                "dradato_packed_ballista",
                "ballista",
                "Packed Ballista",
                6000,
                0.10f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_fire_ballista",
                "fire_ballista",
                "Packed Fire Ballista",
                8000,
                0.12f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_catapult",
                "catapult",
                "Packed Catapult",
                10000,
                0.18f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_fire_catapult",
                "fire_catapult",
                "Packed Fire Catapult",
                13000,
                0.20f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_onager",
                "onager",
                "Packed Onager",
                14000,
                0.22f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_fire_onager",
                "fire_onager",
                "Packed Fire Onager",
                18000,
                0.24f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_trebuchet",
                "trebuchet",
                "Packed Trebuchet",
                22000,
                0.32f),
            new CarryableSiegeEngineDefinition(
                "dradato_packed_fire_trebuchet",
                "fire_trebuchet",
                "Packed Fire Trebuchet",
                28000,
                0.35f)
        };

        /// <summary>
        /// Upper limit on the summed penalty, so a heavily loaded party keeps some speed before the
        /// speed model's own minimum is applied.
        /// </summary>
        internal const float MaximumSpeedPenaltyFactor = 0.85f;

        internal static ItemObject GetItem(string itemId)
        {
            return MBObjectManager.Instance.GetObject<ItemObject>(itemId);
        }

        internal static SiegeEngineType GetSiegeEngineType(string siegeEngineId)
        {
            return MBObjectManager.Instance.GetObject<SiegeEngineType>(siegeEngineId);
        }

        /// <summary>
        /// Returns 0 when the party, its roster or the item is missing, or when the roster has no
        /// entry for the item. Otherwise it returns the size of that stack.
        /// </summary>
        internal static int GetItemCount(MobileParty party, CarryableSiegeEngineDefinition definition)
        {
            ItemObject item = definition?.Item;
            if (party?.ItemRoster == null || item == null)
            {
                return 0;
            }

            // A negative index means the roster holds no stack of this item.
            int index = party.ItemRoster.FindIndexOfItem(item);
            if (index < 0)
            {
                return 0;
            }

            return party.ItemRoster.GetElementNumber(index);
        }

        /// <summary>
        /// Yields the engine type once for each carried item. For example, two packed ballistas and
        /// one packed catapult give ballista, ballista, catapult. The counts are read while the
        /// caller enumerates, not when this method is called. A definition whose engine type failed
        /// to load is skipped, even if its items are carried.
        /// </summary>
        internal static IEnumerable<SiegeEngineType> GetCarriedSiegeEngines(MobileParty party)
        {
            foreach (CarryableSiegeEngineDefinition definition in Definitions)
            {
                SiegeEngineType engineType = definition.SiegeEngineType;
                if (engineType == null)
                {
                    continue;
                }

                int count = GetItemCount(party, definition);
                for (int i = 0; i < count; i++)
                {
                    yield return engineType;
                }
            }
        }

        internal static int GetTotalCarriedCount(MobileParty party)
        {
            int total = 0;
            foreach (CarryableSiegeEngineDefinition definition in Definitions)
            {
                total += GetItemCount(party, definition);
            }

            return total;
        }

        /// <summary>
        /// Multiplies each definition's penalty by its carried count, adds the results and caps the
        /// total. Two ballistas and one trebuchet give 0.10 × 2 + 0.32 = 0.52. Three trebuchets
        /// give 0.96, which is capped to 0.85.
        /// </summary>
        internal static float GetSpeedPenaltyFactor(MobileParty party)
        {
            float total = 0f;
            foreach (CarryableSiegeEngineDefinition definition in Definitions)
            {
                total += definition.SpeedPenalty * GetItemCount(party, definition);
            }

            return total > MaximumSpeedPenaltyFactor ? MaximumSpeedPenaltyFactor : total;
        }

        /// <summary>
        /// Takes every packed engine item out of the roster and returns how many were removed.
        /// Returns 0 when the roster is missing or nothing is carried.
        /// </summary>
        internal static int RemoveAllCarriedEngines(MobileParty party)
        {
            int removed = 0;
            if (party?.ItemRoster == null)
            {
                return removed;
            }

            foreach (CarryableSiegeEngineDefinition definition in Definitions)
            {
                ItemObject item = definition.Item;
                int count = GetItemCount(party, definition);
                if (item != null && count > 0)
                {
                    // Subtracting exactly the current count empties this item's stack.
                    party.ItemRoster.AddToCounts(item, -count);
                    removed += count;
                }
            }

            return removed;
        }
    }
}
