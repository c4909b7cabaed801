/*
 * The launcher: plays the game's part. It loads the module from this program's output folder
 * through SubModule.xml, starts a campaign with the player's gold (the first argument, 20000 by
 * default), prints each displayed message and reads one command a line from standard input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace DRADATO.CarryableSiegeEngines.Example
{
    /// <summary>
    /// Each input line is split into words and acted on through the campaign; new messages are
    /// printed after every command, and the current menu after enter or a menu choice.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// How many messages were already printed, so each PrintMessages call prints only the ones
        /// displayed since.
        /// </summary>
        private static int _printedMessages;
        /// <summary>
        /// Options from the last ShowMenu, bounding which numbers may be chosen; null until enter
        /// first shows a menu.
        /// </summary>
        private static IReadOnlyList<(GameMenuOption Option, MenuCallbackArgs Args, string Text)> _shownOptions;

        private static void Main(string[] args)
        {
            Module module = Module.Load(AppContext.BaseDirectory);
            Campaign campaign = Campaign.Start(module, args.Length > 0 ? int.Parse(args[0]) : 20000);
            PrintMessages();

            string line;
            // Stops at end of input or at a line that trims to exactly quit.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                // Matched on the second word without regard to case, so enter northwatch finds
                // Northwatch; null with one word or no match.
                Settlement settlement = campaign.Settlements.FirstOrDefault(
                    candidate => words.Length > 1 && candidate.Name.Equals(words[1], StringComparison.OrdinalIgnoreCase));
                bool showMenu = false;
                if (words[0] == "enter" && settlement != null)
                {
                    campaign.EnterSettlement(settlement);
                    showMenu = true;
                }
                else if (int.TryParse(words[0], out int number) && campaign.MenuContext.GameMenu != null &&
                    number >= 1 && number <= _shownOptions.Count)
                {
                    // Options are numbered from 1, so typing 2 chooses index 1; the GameMenu check
                    // runs first because _shownOptions stays null until a menu has been shown.
                    campaign.MenuContext.Choose(number - 1);
                    showMenu = true;
                }
                else if (words[0] == "leave")
                {
                    campaign.LeaveSettlement();
                }
                else if (words[0] == "party")
                {
                    PrintParty(campaign.MainParty);
                }
                else if (words[0] == "besiege" && settlement != null && settlement.IsTown)
                {
                    // A third word lord makes LordParty, whose hero starts with 0 gold, the
                    // besieger instead of the main party.
                    MobileParty besieger = words.Length > 2 && words[2] == "lord" ? campaign.LordParty : campaign.MainParty;
                    // The SiegeEvent constructor fills the reserve and only then raises the
                    // siege-started event, so this list shows any changes its listeners made.
                    List<string> engines = new SiegeEvent(settlement, besieger).BesiegerCamp.ReserveSiegeEngines
                        .Select(engine => engine.StringId)
                        .ToList();
                    Console.WriteLine("Siege of " + settlement.Name + ", reserve engines: " +
                        (engines.Count == 0 ? "none" : string.Join(", ", engines)));
                }
                else
                {
                    Console.WriteLine("Unknown command: " + line);
                }

                // Messages come first so that what a choice displayed appears above the menu it
                // leads to.
                PrintMessages();
                if (showMenu)
                {
                    ShowMenu(campaign.MenuContext);
                }
            }
        }

        private static void PrintMessages()
        {
            while (_printedMessages < InformationManager.Messages.Count)
            {
                Console.WriteLine(InformationManager.Messages[_printedMessages++].Information);
            }
        }

        private static void ShowMenu(MenuContext context)
        {
            // Show reruns the menu's init and every option's condition, so texts and enabled
            // states match the current state.
            _shownOptions = context.Show();
            Console.WriteLine(context.GameMenu.Text + " [background: " + context.BackgroundMeshName + "]");
            for (int i = 0; i < _shownOptions.Count; i++)
            {
                MenuCallbackArgs args = _shownOptions[i].Args;
                Console.WriteLine("  " + (i + 1) + ". " + _shownOptions[i].Text + (args.IsEnabled ? "" : " (disabled: " + args.Tooltip + ")"));
            }
        }

        private static void PrintParty(MobileParty party)
        {
            Console.WriteLine("Gold: " + party.LeaderHero.Gold);
            Console.WriteLine("Inventory: " + (party.ItemRoster.Elements.Count == 0
                ? "empty"
                : string.Join(", ", party.ItemRoster.Elements.Select(element => element.Item.Name + " x" + element.Number))));
            // Comes from the last PartySpeedModel added: a base of 5 with one factor of -0.2 gives
            // 4.00, listed as the base line and a -20% line.
            ExplainedNumber speed = party.SpeedExplained;
            Console.WriteLine("Speed: " + speed.ResultNumber.ToString("0.00"));
            foreach (string breakdownLine in speed.Lines)
            {
                Console.WriteLine("  " + breakdownLine);
            }
        }
    }
}
