/*
 * Tests of party speed with packed engines and of unpacking them into a siege camp (jobs 6 and 7).
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace DRADATO.CarryableSiegeEngines.Tests
{
    public sealed class SiegeTests
    {
        [Fact]
        public void PackedEnginesSlowOnlyThePlayersPartyAndNeverBelowTheMinimum()
        {
            Campaign campaign = ModuleTests.StartCampaign();
            PartySpeedModel model = campaign.GetModel<PartySpeedModel>();
            foreach (MobileParty party in new[] { campaign.MainParty, campaign.LordParty })
            {
                // Both parties carry the same load, so any difference in their speeds comes from
                // whose party it is, not from what it carries.
                Carry(party, "ballista", 2);
                Carry(party, "trebuchet", 1);
            }

            ExplainedNumber speed = campaign.MainParty.SpeedExplained;
            // Two ballistas and one trebuchet must give a -52% line and a speed of base × 0.48,
            // compared to four decimal places because the result is a float.
            Assert.Equal(model.BaseSpeed * 0.48f, speed.ResultNumber, 4);
            Assert.Contains("Packed siege engines: -52%", speed.Lines);
            // The lord's party carries the same engines but must stay exactly at base speed.
            Assert.Equal(model.BaseSpeed, campaign.LordParty.SpeedExplained.ResultNumber);

            // AddToCounts adds to what is already there, so the party now holds three trebuchets
            // and two ballistas, which gives the -85% line.
            Carry(campaign.MainParty, "trebuchet", 2);
            speed = campaign.MainParty.SpeedExplained;
            Assert.Contains("Packed siege engines: -85%", speed.Lines);
            // The expected speed is MinimumSpeed and not base × 0.15, so the reduced value must be
            // clamped to the model's minimum.
            Assert.Equal(model.MinimumSpeed, speed.ResultNumber);
        }

        [Fact]
        public void PlayersSiegeUnpacksCarriedEnginesIntoTheReserveInCatalogOrder()
        {
            Campaign campaign = ModuleTests.StartCampaign();
            Carry(campaign.MainParty, "catapult", 1);
            Carry(campaign.MainParty, "ballista", 2);
            // Cleared after carrying so that Assert.Single below sees only the unpack message.
            InformationManager.Messages.Clear();

            // Creating the siege event with the main party as besieger is what unpacks the
            // engines; the test makes no other call.
            var siegeEvent = new SiegeEvent(campaign.Settlements[1], campaign.MainParty);

            // The catapult was carried first, yet the reserve lists both ballistas before it, so
            // reserve order follows the catalog and not the roster, with one reserve entry per
            // carried unit.
            Assert.Equal(
                new[] { "ballista", "ballista", "catapult" },
                siegeEvent.BesiegerCamp.ReserveSiegeEngines.Select(engine => engine.StringId));
            // Unpacking must remove every packed item from the party roster.
            Assert.Empty(campaign.MainParty.ItemRoster.Elements);
            Assert.Equal(
                "[DRADATO] Unpacked 3 carried siege engines into the siege reserve.",
                Assert.Single(InformationManager.Messages).Information);
            // With the roster empty, the speed penalty must disappear and the party returns to
            // base speed.
            Assert.Equal(campaign.GetModel<PartySpeedModel>().BaseSpeed, campaign.MainParty.SpeedExplained.ResultNumber);

            Carry(campaign.MainParty, "onager", 1);
            // A second siege at another settlement with a single onager checks the singular
            // wording; the list was not cleared, so only the last message is read.
            new SiegeEvent(campaign.Settlements[0], campaign.MainParty);
            Assert.Equal(
                "[DRADATO] Unpacked 1 carried siege engine into the siege reserve.",
                InformationManager.Messages.Last().Information);
        }

        [Fact]
        public void LordsSiegeLeavesThePlayersEnginesAndOtherQuestionsGoToTheBaseModel()
        {
            Campaign campaign = ModuleTests.StartCampaign();
            Carry(campaign.MainParty, "ballista", 1);

            // The lord besieges while the player carries a ballista; the player's engines must not
            // go into the lord's reserve.
            var siegeEvent = new SiegeEvent(campaign.Settlements[1], campaign.LordParty);

            Assert.Empty(siegeEvent.BesiegerCamp.ReserveSiegeEngines);
            Assert.Single(campaign.MainParty.ItemRoster.Elements);
            SiegeEventModel model = campaign.GetModel<SiegeEventModel>();
            SiegeEngineType ballista = MBObjectManager.Instance.GetObject<SiegeEngineType>("ballista");
            // A question the module does not handle, such as engine hit points, must get the same
            // answer as from the wrapped base model.
            Assert.Equal(
                model.BaseModel.GetSiegeEngineHitPoints(siegeEvent, ballista, BattleSideEnum.Attacker),
                model.GetSiegeEngineHitPoints(siegeEvent, ballista, BattleSideEnum.Attacker));
        }

        private static void Carry(MobileParty party, string engineId, int number)
        {
            // A packed item's id is "dradato_packed_" followed by the engine id, for example
            // "dradato_packed_ballista".
            party.ItemRoster.AddToCounts(MBObjectManager.Instance.GetObject<ItemObject>("dradato_packed_" + engineId), number);
        }
    }
}
