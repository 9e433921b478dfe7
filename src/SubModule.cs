/*
 * Raises the player's relations with lords and notables whenever the player wins a tournament in a
 * campaign. When the module loads, SubModule reads optional overrides from a text file beside the
 * assembly into its static settings. When a campaign starts, it registers LoveWinnerBaseBehavior,
 * which reads those settings on every tournament win. The behavior rolls each chance separately,
 * adds one relation point to each winner, and can show a summary message.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Color = TaleWorlds.Library.Color;

namespace EveryoneLovesAWinner
{
    internal class LoveWinnerBaseBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            // A non-serialized listener must be registered again on each campaign load, which
            // RegisterEvents does.
            CampaignEvents.TournamentWon.AddNonSerializedListener(this, LovingWinnerEffects);
        }

        private void LovingWinnerEffects(CharacterObject character, Town town)
        {
            // Only the player's own win counts; wins by other heroes or non-hero characters change
            // nothing.
            if (!character.IsHero || !character.IsPlayerCharacter)
                return;

            var ownerClan = town.OwnerClan;
            var ownerClanLeader = ownerClan?.Leader;

            if (ownerClanLeader == null)
                return;

            var info = "Your win improved relations with: \n";

            // With the default of 100, the owning clan's leader is always picked, unless that
            // leader is the player.
            if (RandomChance(SubModule.OwningClanChance))
                if (!ownerClanLeader.IsHumanPlayerCharacter)
                {
                    JustAddRelation(Hero.MainHero, ownerClanLeader, 1);
                    info += $"{ownerClan.Name}, ";
                }

            foreach (var clan in Clan.All)
            {
                // If the owning clan has no kingdom, this skips every clan, since a clan with a
                // null kingdom is skipped too.
                if (clan.Kingdom == null || clan.Kingdom != ownerClan.Kingdom) continue;
                if (clan.Leader == null) continue;
                if (clan.Leader.IsHumanPlayerCharacter || clan == ownerClan || clan.IsClanTypeMercenary)
                    continue;

                if (RandomChance(SubModule.KindomClanChance))
                {
                    JustAddRelation(Hero.MainHero, clan.Leader, 1);
                    info += $"{clan.Name}, ";
                }
            }

            var effect = 1;

            // Notables of the current settlement gain relation with no roll, and they are not
            // named in the message.
            foreach (var hero in Settlement.CurrentSettlement.Notables)
            {
                JustAddRelation(Hero.MainHero, hero, effect);
            }

            if (SubModule.ShouldReport)
            {
                InformationManager.DisplayMessage(new InformationMessage(info, Color.ConvertStringToColor("#34eb3aff")));
            }
            
        }

        private readonly Random rnd = new Random();

        /// <summary>
        /// Next(100) returns 0 to 99, so a chance of 50 succeeds for 50 of the 100 values. A chance
        /// of 0 never succeeds, and 100 always does.
        /// </summary>
        private bool RandomChance(int chance)
        {
            var num = rnd.Next(100);

            if (num < chance) return true;

            return false;
        }

        private void JustAddRelation(Hero hero1, Hero hero2, int relationChange)
        {
            var relation = CharacterRelationManager.GetHeroRelation(hero1, hero2);
            relation += relationChange;

            // Relations stay within -100 to 100; a relation of 100 plus 1 gives 101, which is
            // clamped back to 100.
            relation = MBMath.ClampInt(relation, -100, 100);
            hero1.SetPersonalRelation(hero2, relation);
        }

        /// <summary>
        /// Nothing is stored in the save.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }
    }

    public class SubModule : MBSubModuleBase
    {
        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            // Other game types get no behavior, so the cast below only runs for a campaign.
            if (!(game.GameType is Campaign)) return;
            var campaignGameStarter = (CampaignGameStarter) gameStarterObject;
            campaignGameStarter.AddBehavior(new LoveWinnerBaseBehavior());
        }

        private static readonly string ConfigFilePath =
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "EveryoneLovesAWinner.txt");
        
        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            LoadConfig();
        }
        
        private static void LoadConfig()
        {
            // Without the file, the defaults in the static fields stay in use.
            if (!File.Exists(ConfigFilePath)) return;

            // A value that fails to convert throws and skips the keys after it, but keys already
            // applied keep their new values.
            try
            {
                var fileLinesList = File.ReadAllLines(ConfigFilePath).ToList();

                var value = GetElementFromList(fileLinesList, "OwningClanChance");
                if (value != "")
                {
                    var chance = Convert.ToInt32(value);
                    // Values outside 0 to 100 are ignored, and the default stays.
                    if (chance >= 0 && chance <= 100) OwningClanChance = chance;
                    
                }
                
                value = GetElementFromList(fileLinesList, "KindomClanChance");
                if (value != "")
                {
                    var chance = Convert.ToInt32(value);
                    if (chance >= 0 && chance <= 100) KindomClanChance = chance;
                }
                
                value = GetElementFromList(fileLinesList, "ShouldReport");
                if (value != "")
                {
                    var report = Convert.ToBoolean(value);
                    ShouldReport = report;
                }

            }
            catch
            {
                // ignored
            }
        }
        
        /// <summary>
        /// The first line containing "=" whose trimmed left side matches wins, and the text after
        /// the last "=" is returned. "OwningClanChance = 75" gives "75". If no line matches, the
        /// result is "".
        /// </summary>
        private static string GetElementFromList(List<string> stringlist, string elementname)
        {
            if (elementname == "") return "";

            foreach (var actString in stringlist)
            {
                if (!actString.Contains("=")) continue;
                var currentname = actString.Split('=').First().Trim();
                
                if (currentname == elementname)
                {
                    return actString.Split('=').Last().Trim();
                }
            }

            return "";
        }

        /// <summary>
        /// These defaults apply until LoadConfig replaces them.
        /// </summary>
        public static int OwningClanChance = 100;
        public static int KindomClanChance = 50;
        public static bool ShouldReport = true;

    }
}
