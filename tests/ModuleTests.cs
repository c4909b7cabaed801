/*
 * Tests of loading the module and starting a campaign (jobs 1 and 2), through SubModule.xml as the
 * launcher loads it.
 */
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRADATO.CarryableSiegeEngines.Tests
{
    /// <summary>
    /// Tests here read the static InformationManager.Messages list, which is shared state, so the
    /// assembly attribute above turns off parallel test runs to keep one test's messages out of
    /// another's assertions.
    /// </summary>
    public sealed class ModuleTests
    {
        [Fact]
        public void LoadShowsTheLoadMessageOnce()
        {
            // The message list is static and outlives earlier tests, so it is emptied first;
            // otherwise an earlier load's message would break the exact one-element comparison.
            InformationManager.Messages.Clear();

            Module module = Module.Load(AppContext.BaseDirectory);
            module.SetInitialModuleScreenAsRoot();

            // The check comes after both loading and setting the root screen, so the load message
            // must appear exactly once across the two calls; a second copy from either call would
            // fail the sequence comparison.
            Assert.Equal(
                new[] { "[DRADATO] Carryable Siege Engines loaded." },
                InformationManager.Messages.Select(message => message.Information));
        }

        [Fact]
        public void OnlyACampaignGetsTheBehaviorAndBothModels()
        {
            Module module = Module.Load(AppContext.BaseDirectory);
            Campaign campaign = Campaign.Start(module, 20000);

            // Exactly one instance of the behavior must be registered, so adding it twice would
            // fail here.
            Assert.Single(campaign.Starter.CampaignBehaviors.OfType<CarryableSiegeEnginesBehavior>());
            // Each model the module installs must keep the default game model as its BaseModel,
            // which the siege tests rely on when they compare answers with the base model.
            var speedModel = Assert.IsType<CarryableSiegeEnginePartySpeedModel>(campaign.GetModel<PartySpeedModel>());
            Assert.IsType<DefaultPartySpeedCalculatingModel>(speedModel.BaseModel);
            var siegeModel = Assert.IsType<CarryableSiegeEngineSiegeEventModel>(campaign.GetModel<SiegeEventModel>());
            Assert.IsType<DefaultSiegeEventModel>(siegeModel.BaseModel);

            // A fresh starter and a game whose type is not a campaign must leave no behaviors and
            // no models registered.
            var starter = new CampaignGameStarter();
            module.OnGameStart(new Game(new CustomBattle()), starter);
            Assert.Empty(starter.CampaignBehaviors);
            Assert.Empty(starter.Models);
        }

        /// <summary>
        /// Starts a campaign around the module loaded from the test's output folder, as the launcher
        /// does.
        /// </summary>
        internal static Campaign StartCampaign(int heroGold = 20000)
        {
            // Other test classes start from here; heroGold defaults to 20000, which the purchase
            // test's gold arithmetic depends on.
            return Campaign.Start(Module.Load(AppContext.BaseDirectory), heroGold);
        }

        /// <summary>
        /// This empty GameType subclass only provides a non-campaign game for the check above.
        /// </summary>
        private sealed class CustomBattle : GameType
        {
        }
    }
}
