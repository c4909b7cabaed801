/*
 * Tests of the town workshop: its menu entry, its menu and buying packed engines (jobs 3, 4 and 5).
 */
using System;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace DRADATO.CarryableSiegeEngines.Tests
{
    public sealed class WorkshopTests
    {
        /// <summary>
        /// The visible text of the town menu option that opens the workshop; Choose finds options
        /// by this text.
        /// </summary>
        private const string OpenWorkshop = "Commission packed siege engines";
        private const string WorkshopMenuId = "dradato_carryable_siege_engines_workshop";

        [Fact]
        public void TownEntryOpensTheWorkshopAndIsHiddenOutsideTownsAndDisabledInASiege()
        {
            Campaign campaign = ModuleTests.StartCampaign();
            campaign.EnterSettlement(campaign.Settlements[2]);
            // At Settlements[2] the option must be absent, not merely disabled.
            Assert.DoesNotContain(campaign.MenuContext.Show(), option => option.Text == OpenWorkshop);

            // Settlements[1] is put under siege by the lord before the player enters, so the
            // option is shown there but disabled with the siege tooltip.
            new SiegeEvent(campaign.Settlements[1], campaign.LordParty);
            campaign.EnterSettlement(campaign.Settlements[1]);
            MenuCallbackArgs besieged = Assert.Single(campaign.MenuContext.Show(), option => option.Text == OpenWorkshop).Args;
            Assert.False(besieged.IsEnabled);
            Assert.Equal("The engineers cannot prepare travel equipment while the town is under siege.", besieged.Tooltip.ToString());

            campaign.EnterSettlement(campaign.Settlements[0]);
            // Show runs again after Choose so that the menu context is read after the switch to
            // the workshop menu.
            Choose(campaign.MenuContext, OpenWorkshop);
            campaign.MenuContext.Show();
            Assert.Equal(WorkshopMenuId, campaign.MenuContext.GameMenu.StringId);
            Assert.Equal("wait_northwatch", campaign.MenuContext.BackgroundMeshName);
        }

        [Fact]
        public void WorkshopOffersEachEngineAtItsCostAndDisablesWhatCannotBeBuilt()
        {
            // 7000 gold is enough for the first catalog engine but not the second, so one option
            // is enabled and the next is disabled for lack of gold.
            Campaign campaign = StartInWorkshop(ModuleTests.StartCampaign(7000));
            var shown = campaign.MenuContext.Show();
            // One option per catalog definition, in catalog order, as "Build <MenuName>
            // (<BuildCost> gold)", followed by Back.
            Assert.Equal(
                CarryableSiegeEngineCatalog.Definitions
                    .Select(definition => "Build " + definition.MenuName + " (" + definition.BuildCost + " gold)")
                    .Append("Back"),
                shown.Select(option => option.Text));
            Assert.True(shown[0].Args.IsEnabled);
            AssertDisabled(shown[1].Args, "You do not have enough gold to commission this packed engine.");

            // A siege of the workshop's own town disables building, and the reason shown is that
            // no workshop is available.
            new SiegeEvent(campaign.Settlements[0], campaign.LordParty);
            AssertDisabled(campaign.MenuContext.Show()[0].Args, "No engineering workshop is available here.");
            Choose(campaign.MenuContext, "Back");
            // Back must return to the "town" menu.
            Assert.Equal("town", campaign.MenuContext.GameMenu.StringId);

            // A module whose item data is missing: the same DLL, an empty item file.
            string folder = Directory.CreateTempSubdirectory().FullName;
            // SubModule.xml is copied with its DLL reference changed to this absolute path, so the
            // module in the temporary folder loads the same assembly while reading its own
            // ModuleData.
            string dll = Path.Combine(AppContext.BaseDirectory, "DRADATO.CarryableSiegeEngines.dll");
            File.WriteAllText(
                Path.Combine(folder, "SubModule.xml"),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Replace("\"DRADATO.CarryableSiegeEngines.dll\"", "\"" + dll + "\""));
            Directory.CreateDirectory(Path.Combine(folder, "ModuleData"));
            // An item file with no items means no packed engine can be found.
            File.WriteAllText(Path.Combine(folder, "ModuleData", "dradato_packed_siege_engines.xml"), "<Items />");
            campaign = StartInWorkshop(Campaign.Start(Module.Load(folder), 20000));
            // Each of the first eight shown options must be disabled with the load-failure
            // tooltip.
            Assert.All(
                campaign.MenuContext.Show().Take(8),
                option => AssertDisabled(option.Args, "This packed engine could not be loaded from module data."));
        }

        [Fact]
        public void BuyingPaysTheTownAddsOnePackedEngineAndStaysInTheWorkshop()
        {
            Campaign campaign = StartInWorkshop(ModuleTests.StartCampaign());
            InformationManager.Messages.Clear();

            // 20000 starting gold minus the 6000 price leaves the 14000 checked below; the town's
            // gold must be exactly 6000 afterwards.
            Choose(campaign.MenuContext, "Build Packed Ballista (6000 gold)");

            Assert.Equal(14000, Hero.MainHero.Gold);
            Assert.Equal(6000, campaign.Settlements[0].Gold);
            // The purchase adds exactly one roster element holding one packed ballista.
            var (item, number) = Assert.Single(campaign.MainParty.ItemRoster.Elements);
            Assert.Equal(("dradato_packed_ballista", 1), (item.StringId, number));
            Assert.Equal("[DRADATO] Added Packed Ballista to your party inventory.", Assert.Single(InformationManager.Messages).Information);
            // After buying, the player stays in the workshop menu instead of going back to the
            // town menu.
            Assert.Equal(WorkshopMenuId, campaign.MenuContext.GameMenu.StringId);
        }

        private static Campaign StartInWorkshop(Campaign campaign)
        {
            campaign.EnterSettlement(campaign.Settlements[0]);
            Choose(campaign.MenuContext, OpenWorkshop);
            return campaign;
        }

        private static void Choose(MenuContext context, string text)
        {
            // Options are chosen by their visible text, so the tests do not depend on where an
            // option sits in the list.
            context.Choose(context.Show().ToList().FindIndex(option => option.Text == text));
        }

        private static void AssertDisabled(MenuCallbackArgs args, string tooltip)
        {
            Assert.False(args.IsEnabled);
            Assert.Equal(tooltip, args.Tooltip.ToString());
        }
    }
}
