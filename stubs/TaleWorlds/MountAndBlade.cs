/*
 * Stand-in for the game's TaleWorlds.MountAndBlade: the sub-module base, and the game's part of
 * loading a module folder through its SubModule.xml. Not the game's code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected virtual void OnSubModuleLoad()
        {
        }

        protected virtual void OnBeforeInitialModuleScreenSetAsRoot()
        {
        }

        protected virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }

        internal void Load() => OnSubModuleLoad();

        internal void SetInitialScreenAsRoot() => OnBeforeInitialModuleScreenSetAsRoot();

        internal void StartGame(Game game, IGameStarter starter) => OnGameStart(game, starter);
    }

    public sealed class Module
    {
        private readonly List<MBSubModuleBase> _subModules = new List<MBSubModuleBase>();

        /// <summary>
        /// The module's data XML files listed for campaign games, loaded at each campaign start.
        /// </summary>
        internal List<string> CampaignXmlPaths { get; } = new List<string>();

        /// <summary>
        /// Loads a module folder as the game does: reads SubModule.xml, loads each DLL it names,
        /// creates its SubModuleClassType, calls OnSubModuleLoad, then sets the first screen as root.
        /// </summary>
        public static Module Load(string folder)
        {
            var module = new Module();
            XElement root = XDocument.Load(Path.Combine(folder, "SubModule.xml")).Root;
            foreach (XElement subModule in root.Descendants("SubModule"))
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, Value(subModule, "DLLName")));
                Type type = assembly.GetType(Value(subModule, "SubModuleClassType"), true);
                module._subModules.Add((MBSubModuleBase)Activator.CreateInstance(type));
            }

            foreach (XElement node in root.Descendants("XmlNode"))
            {
                if (node.Descendants("GameType").Any(gameType => (string)gameType.Attribute("value") == "Campaign"))
                {
                    string path = (string)node.Element("XmlName").Attribute("path");
                    module.CampaignXmlPaths.Add(Path.Combine(folder, "ModuleData", path + ".xml"));
                }
            }

            module._subModules.ForEach(subModule => subModule.Load());
            module.SetInitialModuleScreenAsRoot();
            return module;
        }

        public void SetInitialModuleScreenAsRoot()
        {
            _subModules.ForEach(subModule => subModule.SetInitialScreenAsRoot());
        }

        public void OnGameStart(Game game, IGameStarter starter)
        {
            _subModules.ForEach(subModule => subModule.StartGame(game, starter));
        }

        private static string Value(XElement parent, string name)
        {
            return (string)parent.Element(name).Attribute("value");
        }
    }
}
