/*
 * Stand-in for the game's TaleWorlds.CampaignSystem: the campaign and its small world, the game
 * starter, behaviors, events, heroes, explained numbers and the give-gold action, with the game's
 * part of starting a campaign. Not the game's code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public sealed class Campaign : GameType
    {
        private static readonly string[] SiegeEngineIds =
        {
            "ballista", "fire_ballista", "catapult", "fire_catapult",
            "onager", "fire_onager", "trebuchet", "fire_trebuchet"
        };

        private Campaign(int heroGold)
        {
            MainParty = new MobileParty(new Hero(heroGold));
        }

        public static Campaign Current { get; private set; }

        public CampaignGameStarter Starter { get; } = new CampaignGameStarter();
        public MenuContext MenuContext { get; } = new MenuContext();
        public MobileParty MainParty { get; }
        public MobileParty LordParty { get; } = new MobileParty(new Hero(0));
        public Settlement CurrentSettlement { get; private set; }

        /// <summary>
        /// Three fixed settlements, two with a Town; the game instead loads its settlements from
        /// its data files.
        /// </summary>
        public List<Settlement> Settlements { get; } = new List<Settlement>
        {
            new Settlement("Northwatch", new Town("wait_northwatch")),
            new Settlement("Southgate", new Town("wait_southgate")),
            new Settlement("Millbrook", null)
        };

        internal MbEvent<CampaignGameStarter> SessionLaunched { get; } = new MbEvent<CampaignGameStarter>();
        internal MbEvent<SiegeEvent> SiegeEventStarted { get; } = new MbEvent<SiegeEvent>();

        /// <summary>
        /// Starts a campaign around the loaded module: the game's own models and menus first, then
        /// its siege engine types and the module's items, then each sub-module's game start, each
        /// behavior's events and the session launch.
        /// </summary>
        public static Campaign Start(Module module, int heroGold)
        {
            Campaign campaign = Current = new Campaign(heroGold);
            CampaignGameStarter starter = campaign.Starter;
            starter.AddModel<PartySpeedModel>(new DefaultPartySpeedCalculatingModel());
            starter.AddModel<SiegeEventModel>(new DefaultSiegeEventModel());
            starter.AddGameMenu("town", "{=!}You are in the town of {SETTLEMENT_NAME}. Its treasury holds {SETTLEMENT_GOLD} gold.", InitSettlementMenu, GameMenu.MenuOverlayType.SettlementWithBoth);
            starter.AddGameMenu("village", "{=!}You are in the village of {SETTLEMENT_NAME}.", InitSettlementMenu, GameMenu.MenuOverlayType.SettlementWithBoth);
            MBTextManager.Variables["GOLD_ICON"] = " gold";

            MBObjectManager.Instance = new MBObjectManager();
            foreach (string id in SiegeEngineIds)
            {
                MBObjectManager.Instance.RegisterObject(new SiegeEngineType(id));
            }

            module.CampaignXmlPaths.ForEach(MBObjectManager.Instance.LoadXml);
            module.OnGameStart(new Game(campaign), starter);
            starter.CampaignBehaviors.ForEach(behavior => behavior.RegisterEvents());
            campaign.SessionLaunched.Invoke(starter);
            return campaign;
        }

        public T GetModel<T>()
        {
            return Starter.Models.OfType<T>().Last();
        }

        public void EnterSettlement(Settlement settlement)
        {
            CurrentSettlement = settlement;
            GameMenu.SwitchToMenu(settlement.IsTown ? "town" : "village");
        }

        public void LeaveSettlement()
        {
            CurrentSettlement = null;
            MenuContext.GameMenu = null;
        }

        private static void InitSettlementMenu(MenuCallbackArgs args)
        {
            Settlement settlement = Current.CurrentSettlement;
            MBTextManager.Variables["SETTLEMENT_NAME"] = settlement.Name;
            MBTextManager.Variables["SETTLEMENT_GOLD"] = settlement.Gold.ToString();
            args.MenuContext.SetBackgroundMeshName(settlement.Name.ToLowerInvariant() + "_background");
        }
    }

    public sealed class CampaignGameStarter : IGameStarter
    {
        public List<object> Models { get; } = new List<object>();
        public List<CampaignBehaviorBase> CampaignBehaviors { get; } = new List<CampaignBehaviorBase>();
        internal Dictionary<string, GameMenu> Menus { get; } = new Dictionary<string, GameMenu>();

        public void AddBehavior(CampaignBehaviorBase campaignBehavior)
        {
            CampaignBehaviors.Add(campaignBehavior);
        }

        /// <summary>
        /// The model's BaseModel is the model of that type added before it.
        /// </summary>
        public void AddModel<T>(GameModel<T> model) where T : GameModel<T>
        {
            model.BaseModel = Models.OfType<T>().LastOrDefault();
            Models.Add(model);
        }

        public void AddGameMenu(
            string menuId,
            string menuText,
            Action<MenuCallbackArgs> menuInitDelegate,
            GameMenu.MenuOverlayType overlay)
        {
            // The overlay argument is ignored in this stub; the game uses it to choose the overlay
            // drawn with the menu.
            Menus[menuId] = new GameMenu(menuId, new TextObject(menuText), menuInitDelegate);
        }

        /// <summary>
        /// An index puts the option at that place, or last when the menu is shorter.
        /// </summary>
        public void AddGameMenuOption(
            string menuId,
            string optionId,
            string optionText,
            Func<MenuCallbackArgs, bool> condition,
            Action<MenuCallbackArgs> consequence,
            bool isLeave = false,
            int index = -1)
        {
            List<GameMenuOption> options = Menus[menuId].Options;
            var option = new GameMenuOption(optionText, condition, consequence);
            // isLeave is ignored in this stub, while the game marks such an option as a leave
            // option.
            options.Insert(index < 0 || index > options.Count ? options.Count : index, option);
        }
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public interface IDataStore
    {
    }

    public sealed class MbEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        public void AddNonSerializedListener(object owner, Action<T> action)
        {
            // The owner is not kept here, so listeners cannot be removed per owner as the game's
            // events allow.
            _listeners.Add(action);
        }

        internal void Invoke(T value)
        {
            _listeners.ForEach(listener => listener(value));
        }
    }

    public static class CampaignEvents
    {
        public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent => Campaign.Current.SessionLaunched;

        public static MbEvent<SiegeEvent> OnSiegeEventStartedEvent => Campaign.Current.SiegeEventStarted;
    }

    public sealed class Hero
    {
        public Hero(int gold)
        {
            Gold = gold;
        }

        public static Hero MainHero => Campaign.Current.MainParty.LeaderHero;

        public int Gold { get; private set; }

        public void ChangeHeroGold(int changeAmount)
        {
            Gold += changeAmount;
        }
    }

    /// <summary>
    /// A base number times one plus the added factors, kept at or above its lower limit; with
    /// descriptions it keeps a breakdown line for the base and each factor.
    /// </summary>
    public struct ExplainedNumber
    {
        private readonly List<string> _lines;
        private float _factor;
        private float _minimum;

        public ExplainedNumber(float baseNumber, bool includeDescriptions = false, TextObject baseText = null)
        {
            BaseNumber = baseNumber;
            _lines = includeDescriptions ? new List<string> { $"{baseText}: {baseNumber:0.00}" } : null;
        }

        public float BaseNumber { get; }
        /// <summary>
        /// This stub has no additive values or upper limit; the game's ExplainedNumber also offers
        /// Add and LimitMax.
        /// </summary>
        public float ResultNumber => Math.Max(_minimum, BaseNumber * (1f + _factor));
        public IReadOnlyList<string> Lines => _lines ?? new List<string>();

        public void AddFactor(float value, TextObject description = null)
        {
            _factor += value;
            _lines?.Add($"{description}: {value * 100f:+0;-0}%");
        }

        public void LimitMin(float minValue)
        {
            _minimum = minValue;
        }
    }
}

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class GiveGoldAction
    {
        public static void ApplyForCharacterToSettlement(
            Hero giverHero,
            Settlement settlement,
            int goldAmount,
            bool disableNotification = false)
        {
            giverHero.ChangeHeroGold(-goldAmount);
            settlement.Gold += goldAmount;
        }
    }
}
