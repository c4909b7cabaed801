/*
 * Entry point of the mod. It shows a load message once the first module screen appears. In
 * campaign games only, it registers the workshop behavior and the two replacement models.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace DRADATO.CarryableSiegeEngines
{
    public sealed class SubModule : MBSubModuleBase
    {
        /// <summary>
        /// Holds the load message until a screen can display it, and is cleared after that single
        /// use.
        /// </summary>
        private System.Action _pendingMessage;

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();

            // Show the confirmation once the initial module screen is set as
            // root.
            _pendingMessage = () =>
                InformationManager.DisplayMessage(
                    new InformationMessage(
                        "[DRADATO] Carryable Siege Engines loaded.",
                        Colors.Green));
        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();

            // Invoked and then set to null, so the message appears only once even if this hook
            // runs again.
            _pendingMessage?.Invoke();
            _pendingMessage = null;
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);

            // Games that are not campaigns get none of the mod's behavior or models.
            if (!(game?.GameType is Campaign) ||
                !(gameStarterObject is CampaignGameStarter starter))
            {
                return;
            }

            starter.AddBehavior(new CarryableSiegeEnginesBehavior());

            // Registers these as the speed and siege event models. Each one forwards to its
            // BaseModel, or to its own default model when BaseModel is null.
            starter.AddModel<PartySpeedModel>(new CarryableSiegeEnginePartySpeedModel());
            starter.AddModel<SiegeEventModel>(new CarryableSiegeEngineSiegeEventModel());
        }
    }
}
