/*
 * Stand-in for the game's TaleWorlds.Core, Library, Localization and ObjectSystem: only what the
 * mod and the game's part call. Not the game's code.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public enum BattleSideEnum
    {
        None,
        Defender,
        Attacker
    }

    public interface IGameStarter
    {
    }

    public abstract class GameType
    {
    }

    public sealed class Game
    {
        public Game(GameType gameType)
        {
            GameType = gameType;
        }

        public GameType GameType { get; }
    }

    public abstract class GameModel<T> where T : GameModel<T>
    {
        public T BaseModel { get; internal set; }
    }

    public sealed class ItemObject : MBObjectBase
    {
        public ItemObject(string stringId, TextObject name) : base(stringId)
        {
            Name = name;
        }

        public TextObject Name { get; }
    }

    public sealed class SiegeEngineType : MBObjectBase
    {
        public SiegeEngineType(string stringId) : base(stringId)
        {
        }
    }
}

namespace TaleWorlds.Library
{
    /// <summary>
    /// Color has no channels in this stub; the game's Color holds red, green, blue and alpha.
    /// </summary>
    public struct Color
    {
    }

    public static class Colors
    {
        public static readonly Color Green = new Color();
    }

    public sealed class InformationMessage
    {
        public InformationMessage(string information, Color color)
        {
            // The color argument is dropped here, while the game draws the message in that color.
            Information = information;
        }

        public string Information { get; }
    }

    public static class InformationManager
    {
        /// <summary>
        /// Every message displayed, in order: the launcher prints them.
        /// </summary>
        public static List<InformationMessage> Messages { get; } = new List<InformationMessage>();

        public static void DisplayMessage(InformationMessage message)
        {
            // Messages are only stored in this stub, not shown on screen as the game does.
            Messages.Add(message);
        }
    }
}

namespace TaleWorlds.Localization
{
    public sealed class TextObject
    {
        private readonly string _value;

        public TextObject(string value)
        {
            _value = value;
        }

        /// <summary>
        /// The text without its leading {=id}, each {NAME} replaced by that text variable.
        /// </summary>
        public override string ToString()
        {
            // No localized text is looked up by the {=id} here, unlike the game, which uses it to
            // find a translation.
            return Regex.Replace(
                Regex.Replace(_value, @"^\{=[^}]*\}", ""),
                @"\{(\w+)\}",
                match => MBTextManager.Variables.TryGetValue(match.Groups[1].Value, out string value)
                    ? value
                    : match.Value);
        }
    }

    public static class MBTextManager
    {
        internal static readonly Dictionary<string, string> Variables = new Dictionary<string, string>();

        public static void SetTextVariable(string name, int value)
        {
            Variables[name] = value.ToString();
        }
    }
}

namespace TaleWorlds.ObjectSystem
{
    public abstract class MBObjectBase
    {
        protected MBObjectBase(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; }
    }

    public sealed class MBObjectManager
    {
        private readonly Dictionary<(System.Type, string), MBObjectBase> _objects =
            new Dictionary<(System.Type, string), MBObjectBase>();

        /// <summary>
        /// Made anew by each campaign start.
        /// </summary>
        public static MBObjectManager Instance { get; internal set; }

        public T GetObject<T>(string objectId) where T : MBObjectBase
        {
            return _objects.TryGetValue((typeof(T), objectId), out MBObjectBase found) ? (T)found : null;
        }

        internal void RegisterObject(MBObjectBase obj)
        {
            _objects[(obj.GetType(), obj.StringId)] = obj;
        }

        /// <summary>
        /// Loads a module's item XML: each Item element becomes an ItemObject.
        /// </summary>
        internal void LoadXml(string path)
        {
            foreach (XElement item in XDocument.Load(path).Root.Elements("Item"))
            {
                RegisterObject(new ItemObject(
                    (string)item.Attribute("id"),
                    new TextObject((string)item.Attribute("name"))));
            }
        }
    }
}
