/*
 * Wraps the game's party speed model so that carried packed engines slow only the player's own
 * party. Every speed question goes to the base model, or to a private default model when no base
 * is set. Only the final speed gets an extra negative factor taken from the catalog's penalty.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Localization;

namespace DRADATO.CarryableSiegeEngines
{
    internal sealed class CarryableSiegeEnginePartySpeedModel : PartySpeedModel
    {
        private static readonly TextObject PackedEnginesText =
            new TextObject("{=DRADATO_CSE_SpeedPenalty}Packed siege engines");

        private readonly DefaultPartySpeedCalculatingModel _fallback =
            new DefaultPartySpeedCalculatingModel();

        /// <summary>
        /// Resolved on every call, so a base model assigned later takes over from the fallback.
        /// </summary>
        private PartySpeedModel ActiveModel => BaseModel ?? _fallback;

        public override float BaseSpeed => ActiveModel.BaseSpeed;

        public override float MinimumSpeed => ActiveModel.MinimumSpeed;

        public override int GetSkeletalCrewCount(MobileParty party)
        {
            return ActiveModel.GetSkeletalCrewCount(party);
        }

        public override ExplainedNumber CalculateBaseSpeed(
            MobileParty party,
            bool includeDescriptions = false,
            int additionalTroopOnFootCount = 0,
            int additionalTroopOnHorseCount = 0)
        {
            return ActiveModel.CalculateBaseSpeed(
                party,
                includeDescriptions,
                additionalTroopOnFootCount,
                additionalTroopOnHorseCount);
        }

        public override ExplainedNumber CalculateFinalSpeed(
            MobileParty mobileParty,
            ExplainedNumber finalSpeed)
        {
            ExplainedNumber result = ActiveModel.CalculateFinalSpeed(mobileParty, finalSpeed);
            // Other parties pass through unchanged, even if their rosters hold packed engine
            // items.
            if (mobileParty != MobileParty.MainParty)
            {
                return result;
            }

            float penalty = CarryableSiegeEngineCatalog.GetSpeedPenaltyFactor(mobileParty);
            if (penalty > 0f)
            {
                // The factor appears in the speed breakdown under the packed engines label. The
                // catalog caps it at 0.85, and LimitMin then keeps the result no lower than
                // MinimumSpeed.
                result.AddFactor(-penalty, PackedEnginesText);
                result.LimitMin(MinimumSpeed);
            }

            return result;
        }
    }
}
