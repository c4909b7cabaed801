/*
 * Stand-in for the game's menus (TaleWorlds.CampaignSystem.GameMenus), with the game's part of
 * showing the current menu and choosing an option. Not the game's code.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public sealed class GameMenu
    {
        public enum MenuOverlayType
        {
            SettlementWithBoth
        }

        internal GameMenu(string stringId, TextObject text, Action<MenuCallbackArgs> init)
        {
            StringId = stringId;
            Text = text;
            Init = init;
        }

        public string StringId { get; }
        public TextObject Text { get; }
        internal Action<MenuCallbackArgs> Init { get; }
        internal List<GameMenuOption> Options { get; } = new List<GameMenuOption>();

        public static void SwitchToMenu(string menuId)
        {
            Campaign.Current.MenuContext.GameMenu = Campaign.Current.Starter.Menus[menuId];
        }
    }

    public sealed class GameMenuOption
    {
        public enum LeaveType
        {
            Manage,
            Trade,
            Leave
        }

        internal GameMenuOption(string text, Func<MenuCallbackArgs, bool> condition, Action<MenuCallbackArgs> consequence)
        {
            Text = text;
            Condition = condition;
            Consequence = consequence;
        }

        internal string Text { get; }
        internal Func<MenuCallbackArgs, bool> Condition { get; }
        internal Action<MenuCallbackArgs> Consequence { get; }
    }

    public sealed class MenuCallbackArgs
    {
        public GameMenuOption.LeaveType optionLeaveType;

        internal MenuCallbackArgs(MenuContext menuContext)
        {
            MenuContext = menuContext;
        }

        public MenuContext MenuContext { get; }
        public bool IsEnabled { get; set; } = true;
        public TextObject Tooltip { get; set; }
    }

    public sealed class MenuContext
    {
        private List<(GameMenuOption Option, MenuCallbackArgs Args, string Text)> _shown;

        public GameMenu GameMenu { get; internal set; }
        public string BackgroundMeshName { get; private set; }

        public void SetBackgroundMeshName(string meshName)
        {
            BackgroundMeshName = meshName;
        }

        /// <summary>
        /// Shows the current menu: runs its init, then each option's condition, and renders each
        /// visible option's text right after its own condition ran.
        /// </summary>
        public IReadOnlyList<(GameMenuOption Option, MenuCallbackArgs Args, string Text)> Show()
        {
            GameMenu.Init?.Invoke(new MenuCallbackArgs(this));
            _shown = new List<(GameMenuOption, MenuCallbackArgs, string)>();
            foreach (GameMenuOption option in GameMenu.Options)
            {
                var args = new MenuCallbackArgs(this);
                if (option.Condition(args))
                {
                    _shown.Add((option, args, new TextObject(option.Text).ToString()));
                }
            }

            return _shown;
        }

        /// <summary>
        /// Runs the consequence of the shown option at that index, when its condition, run again
        /// now, leaves it shown and enabled.
        /// </summary>
        public void Choose(int index)
        {
            GameMenuOption option = _shown[index].Option;
            var args = new MenuCallbackArgs(this);
            if (option.Condition(args) && args.IsEnabled)
            {
                option.Consequence(args);
            }
        }
    }
}
