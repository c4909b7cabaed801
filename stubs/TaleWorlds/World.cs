/*
 * Stand-in for the game's parties, rosters, settlements and sieges (TaleWorlds.CampaignSystem.*),
 * with the game's part of asking a party's speed and starting a siege. Not the game's code.
 */
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.Party
{
    public sealed class MobileParty
    {
        public MobileParty(Hero leaderHero)
        {
            LeaderHero = leaderHero;
        }

        public static MobileParty MainParty => Campaign.Current.MainParty;

        public Hero LeaderHero { get; }
        public ItemRoster ItemRoster { get; } = new ItemRoster();

        public ExplainedNumber SpeedExplained
        {
            get
            {
                PartySpeedModel model = Campaign.Current.GetModel<PartySpeedModel>();
                return model.CalculateFinalSpeed(this, model.CalculateBaseSpeed(this, true));
            }
        }
    }

    public sealed class PartyBase
    {
    }
}

namespace TaleWorlds.CampaignSystem.Roster
{
    public sealed class ItemRoster
    {
        private readonly List<(ItemObject Item, int Number)> _elements = new List<(ItemObject, int)>();

        public IReadOnlyList<(ItemObject Item, int Number)> Elements => _elements;

        public int FindIndexOfItem(ItemObject item)
        {
            return _elements.FindIndex(element => element.Item == item);
        }

        public int GetElementNumber(int index)
        {
            return _elements[index].Number;
        }

        /// <summary>
        /// A stack that reaches 0 is gone.
        /// </summary>
        public void AddToCounts(ItemObject item, int number)
        {
            int index = FindIndexOfItem(item);
            int total = number;
            if (index >= 0)
            {
                total += _elements[index].Number;
                _elements.RemoveAt(index);
            }

            if (total != 0)
            {
                _elements.Insert(index < 0 ? _elements.Count : index, (item, total));
            }
        }
    }

    public sealed class FlattenedTroopRoster
    {
    }
}

namespace TaleWorlds.CampaignSystem.Settlements
{
    public sealed class Settlement
    {
        public Settlement(string name, Town town)
        {
            Name = name;
            Town = town;
        }

        public static Settlement CurrentSettlement => Campaign.Current.CurrentSettlement;

        /// <summary>
        /// Name is a plain string here; the game's Settlement.Name is a TextObject.
        /// </summary>
        public string Name { get; }
        public Town Town { get; }
        public bool IsTown => Town != null;
        public bool IsUnderSiege { get; internal set; }
        public int Gold { get; internal set; }
    }

    public sealed class Town
    {
        public Town(string waitMeshName)
        {
            WaitMeshName = waitMeshName;
        }

        public string WaitMeshName { get; }
    }
}

namespace TaleWorlds.CampaignSystem.Siege
{
    public enum SiegeBombardTargets
    {
        None
    }

    public interface ISiegeEventSide
    {
    }

    public sealed class SiegeStrategy
    {
    }

    public sealed class SiegeEvent
    {
        /// <summary>
        /// Starts a siege: the settlement is under siege, the camp's reserve is filled from the
        /// current siege event model, and only then is the siege-started event raised.
        /// </summary>
        public SiegeEvent(Settlement settlement, MobileParty besiegerParty)
        {
            settlement.IsUnderSiege = true;
            BesiegerCamp = new BesiegerCamp(besiegerParty);
            BesiegerCamp.ReserveSiegeEngines = Campaign.Current.GetModel<SiegeEventModel>()
                .GetPrebuiltSiegeEnginesOfSiegeCamp(BesiegerCamp)
                .ToList();
            Campaign.Current.SiegeEventStarted.Invoke(this);
        }

        public BesiegerCamp BesiegerCamp { get; }
    }

    public sealed class BesiegerCamp : ISiegeEventSide
    {
        private readonly MobileParty _leaderParty;

        internal BesiegerCamp(MobileParty leaderParty)
        {
            _leaderParty = leaderParty;
        }

        public List<SiegeEngineType> ReserveSiegeEngines { get; internal set; }

        public bool IsBesiegerSideParty(MobileParty party)
        {
            // Only the camp's leader party counts here; in the game any party on the besieger side
            // does.
            return party == _leaderParty;
        }
    }
}
