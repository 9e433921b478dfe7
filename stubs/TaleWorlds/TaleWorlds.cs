// A plain stand-in of the game's TaleWorlds.* assemblies: only what the mod and its host (example/, tests/) use.
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.Library
{
    public struct Color
    {
        public uint Value;
        public static Color ConvertStringToColor(string color) => new Color { Value = Convert.ToUInt32(color.TrimStart('#'), 16) };
    }
}

namespace TaleWorlds.Core
{
    public class GameType
    {
    }

    public interface IGameStarter
    {
    }

    public class Game
    {
        public Game(GameType gameType) => GameType = gameType;
        public GameType GameType { get; }
    }

    public class InformationMessage
    {
        /// <summary>
        /// The colour argument is dropped in this stub, while the game's InformationMessage keeps
        /// it to tint the message.
        /// </summary>
        public InformationMessage(string information, Color color) => Information = information;
        public string Information { get; }
    }

    public static class InformationManager
    {
        /// <summary>
        /// Prints to the console, where the game shows the text in its on-screen message log.
        /// </summary>
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }

    public static class MBMath
    {
        public static int ClampInt(int value, int minValue, int maxValue) => Math.Min(Math.Max(value, minValue), maxValue);
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public interface IDataStore
    {
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();
        public abstract void SyncData(IDataStore dataStore);
    }

    public class Campaign : GameType
    {
    }

    public class CampaignGameStarter : IGameStarter
    {
        internal List<CampaignBehaviorBase> Behaviors { get; } = new List<CampaignBehaviorBase>();
        public void AddBehavior(CampaignBehaviorBase behavior) => Behaviors.Add(behavior);
    }

    public class CampaignEvent<T1, T2>
    {
        private readonly List<Action<T1, T2>> listeners = new List<Action<T1, T2>>();
        public void AddNonSerializedListener(object owner, Action<T1, T2> action) => listeners.Add(action);
        internal void Invoke(T1 arg1, T2 arg2) => listeners.ForEach(listener => listener(arg1, arg2));
    }

    public static class CampaignEvents
    {
        public static CampaignEvent<CharacterObject, Town> TournamentWon { get; internal set; } = new CampaignEvent<CharacterObject, Town>();
    }

    public class CharacterObject
    {
        internal CharacterObject(Hero hero) => HeroObject = hero;
        public Hero HeroObject { get; }
        public bool IsHero => HeroObject != null;
        public bool IsPlayerCharacter => IsHero && HeroObject.IsHumanPlayerCharacter;
    }

    public class Hero
    {
        public Hero() => CharacterObject = new CharacterObject(this);
        public static Hero MainHero { get; set; }
        public CharacterObject CharacterObject { get; }
        public bool IsHumanPlayerCharacter => this == MainHero;
        public void SetPersonalRelation(Hero otherHero, int value) => CharacterRelationManager.SetHeroRelation(this, otherHero, value);
    }

    public static class CharacterRelationManager
    {
        private static readonly Dictionary<(Hero, Hero), int> Relations = new Dictionary<(Hero, Hero), int>();

        public static int GetHeroRelation(Hero hero1, Hero hero2) => Relations.TryGetValue((hero1, hero2), out var relation) ? relation : 0;

        internal static void SetHeroRelation(Hero hero1, Hero hero2, int value)
        {
            Relations[(hero1, hero2)] = value;
            Relations[(hero2, hero1)] = value;
        }
    }

    public class Kingdom
    {
    }

    public class Clan
    {
        public Clan() => All.Add(this);
        public static List<Clan> All { get; } = new List<Clan>();
        public string Name { get; set; }
        public Hero Leader { get; set; }
        public Kingdom Kingdom { get; set; }
        public bool IsClanTypeMercenary { get; set; }
    }

    public class Town
    {
        public Clan OwnerClan { get; set; }
    }

    public class Settlement
    {
        public static Settlement CurrentSettlement { get; set; }
        public List<Hero> Notables { get; } = new List<Hero>();
    }
}
