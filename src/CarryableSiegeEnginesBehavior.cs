/*
 * Adds a workshop to the town menu where the player buys packed engines, and unpacks those engines
 * when the player's party starts a siege. When the session launches, it registers a town option
 * that opens a workshop menu. That menu has one build option per catalog definition and a back
 * option. Buying an engine pays its cost and adds one item to the main party's roster. When a
 * siege event starts with the main party on the besieging side, every carried item is removed and
 * the count is reported. The siege event model reads these same roster counts, so the items have
 * to be present when the camp's prebuilt engines are gathered.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace DRADATO.CarryableSiegeEngines
{
    internal sealed class CarryableSiegeEnginesBehavior : CampaignBehaviorBase
    {
        private const string TownMenuId = "town";
        private const string WorkshopMenuId = "dradato_carryable_siege_engines_workshop";

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(
                this,
                OnSessionLaunched);
            // Non-serialized listeners are not stored in the save, so RegisterEvents has to add
            // them again in every session.
            CampaignEvents.OnSiegeEventStartedEvent.AddNonSerializedListener(
                this,
                OnSiegeEventStarted);
        }

        public override void SyncData(IDataStore dataStore)
        {
            // The packed engines are normal item roster entries, so no custom
            // campaign state is required.
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            AddMenus(starter);
        }

        private void AddMenus(CampaignGameStarter starter)
        {
            // Adds the entry point to the standard town menu. Its condition hides it outside
            // towns.
            starter.AddGameMenuOption(
                TownMenuId,
                "dradato_cse_open_workshop",
                "{=DRADATO_CSE_OpenWorkshop}Commission packed siege engines",
                OpenWorkshopCondition,
                OpenWorkshopConsequence,
                false,
                5);

            starter.AddGameMenu(
                WorkshopMenuId,
                "{=DRADATO_CSE_WorkshopText}The engineers can prepare siege engines for travel. Packed engines are added to your party inventory, slow your party heavily while carried, and unpack into ready siege reserve when your party joins an attacking siege camp.",
                WorkshopMenuInit,
                GameMenu.MenuOverlayType.SettlementWithBoth);

            // Adds one build option per definition, in catalog order. Each option id includes the
            // item id, so the ids stay unique.
            foreach (CarryableSiegeEngineDefinition definition in
                CarryableSiegeEngineCatalog.Definitions)
            {
                // Each lambda captures its own definition, so every option checks, prices and
                // builds the right engine.
                starter.AddGameMenuOption(
                    WorkshopMenuId,
                    "dradato_cse_build_" + definition.ItemId,
                    "{=!}Build " + definition.MenuName +
                        " ({DRADATO_CSE_BUILD_COST}{GOLD_ICON})",
                    args => BuildEngineCondition(args, definition),
                    args => BuildEngineConsequence(definition));
            }

            starter.AddGameMenuOption(
                WorkshopMenuId,
                "dradato_cse_back",
                "{=DRADATO_CSE_Back}Back",
                BackCondition,
                BackConsequence,
                true);
        }

        private bool OpenWorkshopCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Manage;

            Settlement settlement = Settlement.CurrentSettlement;
            // Returning false hides the option outside towns. While the town is besieged, the
            // option stays visible but disabled, with an explanation.
            if (settlement == null || !settlement.IsTown)
            {
                return false;
            }

            if (settlement.IsUnderSiege)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject(
                    "{=DRADATO_CSE_TownBesieged}The engineers cannot prepare travel equipment while the town is under siege.");
            }

            return true;
        }

        private void OpenWorkshopConsequence(MenuCallbackArgs args)
        {
            GameMenu.SwitchToMenu(WorkshopMenuId);
        }

        private void WorkshopMenuInit(MenuCallbackArgs args)
        {
            Settlement settlement = Settlement.CurrentSettlement;
            if (settlement?.Town != null)
            {
                // Uses the town's waiting background for the workshop menu. With no town, the
                // background stays as it is.
                args.MenuContext.SetBackgroundMeshName(settlement.Town.WaitMeshName);
            }
        }

        private bool BuildEngineCondition(
            MenuCallbackArgs args,
            CarryableSiegeEngineDefinition definition)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Trade;
            // Sets the shared text variable that the cost placeholder in the option text reads.
            MBTextManager.SetTextVariable("DRADATO_CSE_BUILD_COST", definition.BuildCost);

            // Every path returns true, so the option is always shown. A failed check only disables
            // it and sets a tooltip. The checks run in this order: missing module data, then no
            // settlement or a siege, then not enough gold.
            if (definition.Item == null || definition.SiegeEngineType == null)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject(
                    "{=DRADATO_CSE_MissingData}This packed engine could not be loaded from module data.");
                return true;
            }

            Settlement settlement = Settlement.CurrentSettlement;
            if (settlement == null || settlement.IsUnderSiege)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject(
                    "{=DRADATO_CSE_NoWorkshop}No engineering workshop is available here.");
                return true;
            }

            if (Hero.MainHero == null || Hero.MainHero.Gold < definition.BuildCost)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject(
                    "{=DRADATO_CSE_NotEnoughGold}You do not have enough gold to commission this packed engine.");
            }

            return true;
        }

        /// <summary>
        /// Charges the build cost and adds one packed item to the main party. Inside a settlement,
        /// the gold goes to that settlement through the give-gold action. Otherwise it is simply
        /// deducted from the hero.
        /// </summary>
        private void BuildEngineConsequence(CarryableSiegeEngineDefinition definition)
        {
            MobileParty party = MobileParty.MainParty;
            if (Hero.MainHero == null || party == null || definition.Item == null)
            {
                return;
            }

            Settlement settlement = Settlement.CurrentSettlement;
            if (settlement != null)
            {
                GiveGoldAction.ApplyForCharacterToSettlement(
                    Hero.MainHero,
                    settlement,
                    definition.BuildCost,
                    false);
            }
            else
            {
                Hero.MainHero.ChangeHeroGold(-definition.BuildCost);
            }

            // The purchase exists only as this roster entry, which is what the speed and siege
            // models count.
            party.ItemRoster.AddToCounts(definition.Item, 1);
            InformationManager.DisplayMessage(
                new InformationMessage(
                    "[DRADATO] Added " + definition.MenuName + " to your party inventory.",
                    Colors.Green));

            // Keep the player in the workshop, allowing several purchases in
            // a single town visit without returning to the previous menu.
            GameMenu.SwitchToMenu(WorkshopMenuId);
        }

        private bool BackCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leave;
            return true;
        }

        private void BackConsequence(MenuCallbackArgs args)
        {
            GameMenu.SwitchToMenu(TownMenuId);
        }

        /// <summary>
        /// Runs for every siege that starts, but acts only when the main party is a besieger.
        /// Carrying two packed ballistas and one packed catapult removes three items and reports "3
        /// carried siege engines".
        /// </summary>
        private void OnSiegeEventStarted(SiegeEvent siegeEvent)
        {
            MobileParty party = MobileParty.MainParty;
            if (siegeEvent?.BesiegerCamp == null ||
                party == null ||
                !siegeEvent.BesiegerCamp.IsBesiegerSideParty(party))
            {
                return;
            }

            // Removing the items also removes their speed penalty, because nothing else keeps a
            // record of them.
            int removed = CarryableSiegeEngineCatalog.RemoveAllCarriedEngines(party);
            if (removed <= 0)
            {
                return;
            }

            InformationManager.DisplayMessage(
                new InformationMessage(
                    "[DRADATO] Unpacked " + removed +
                    " carried siege engine" + (removed == 1 ? "" : "s") +
                    " into the siege reserve.",
                    Colors.Green));
        }
    }
}
