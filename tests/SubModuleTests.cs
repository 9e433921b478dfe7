/*
 * Runs SubModule against the stub TaleWorlds types and checks three things: settings loading, that
 * the behaviour is added only in a campaign, and the relation changes after a tournament win.
 * Clans, the main hero, the settlement, relations, the event and the module's settings are all
 * static, so they are shared between tests. The constructor resets most of that state before each
 * test. Win rebuilds the event and sets both chances to 100, so the outcome of a win is certain.
 */
using System;
using System.IO;
using EveryoneLovesAWinner;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

public class SubModuleTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every one; relations are not
    /// cleared, but new heroes give new keys.
    /// </summary>
    public SubModuleTests()
    {
        Clan.All.Clear();
        Hero.MainHero = new Hero();
        Settlement.CurrentSettlement = new Settlement();
    }

    [Fact]
    public void LoadingReadsTheSettingsBesideTheDll()
    {
        // Set first so the last assertion can show that the out-of-range 101 in the file leaves it
        // at 50.
        SubModule.KindomClanChance = 50;
        var path = Path.Combine(Path.GetDirectoryName(typeof(SubModule).Assembly.Location), "EveryoneLovesAWinner.txt");
        File.WriteAllLines(path, new[] { "OwningClanChance = 30", "KindomClanChance=101", "ShouldReport=false" });

        ((MBSubModuleBase)new SubModule()).OnSubModuleLoad();

        Assert.Equal(30, SubModule.OwningClanChance);
        Assert.Equal(50, SubModule.KindomClanChance);
        Assert.False(SubModule.ShouldReport);
    }

    [Fact]
    public void GameStartAddsTheBehaviourOnlyInACampaign()
    {
        Assert.Single(Start(new Campaign()).Behaviors);
        Assert.Empty(Start(new GameType()).Behaviors);
    }

    [Fact]
    public void PlayersWinRaisesRelationsInTheOwnersKingdom()
    {
        var kingdom = new Kingdom();
        var owner = NewClan("Owner", kingdom);
        var ally = NewClan("Ally", kingdom);
        var mercenaries = NewClan("Mercenaries", kingdom);
        mercenaries.IsClanTypeMercenary = true;
        var foreign = NewClan("Foreign", new Kingdom());
        var notables = Settlement.CurrentSettlement.Notables;
        notables.AddRange(new[] { new Hero(), new Hero() });
        // Starts at 100; the test expects it to stay 100 after the win while the other notable
        // goes from 0 to 1.
        Hero.MainHero.SetPersonalRelation(notables[0], 100);

        // A win by a hero who is not MainHero prints nothing.
        Assert.Equal("", Win(ally.Leader.CharacterObject, owner));
        var message = Win(Hero.MainHero.CharacterObject, owner);

        // Expected order: owner leader 1, ally leader 1, mercenary leader 0, foreign leader 0,
        // first notable 100, second notable 1.
        Assert.Equal(new[] { 1, 1, 0, 0, 100, 1 }, Array.ConvertAll(new[] { owner.Leader, ally.Leader, mercenaries.Leader, foreign.Leader, notables[0], notables[1] }, Relation));
        Assert.EndsWith("\nOwner, Ally,", message.TrimEnd());
    }

    [Fact]
    public void WinInTheTownOfAClanWithoutAKingdomLeavesOtherClansWithoutOne()
    {
        var owner = NewClan("Owner", null);
        var other = NewClan("Other", null);

        var message = Win(Hero.MainHero.CharacterObject, owner);

        // Two null kingdoms do not count as shared, so Other stays at 0.
        Assert.Equal(new[] { 1, 0 }, Array.ConvertAll(new[] { owner.Leader, other.Leader }, Relation));
        Assert.EndsWith("\nOwner,", message.TrimEnd());
    }

    private static CampaignGameStarter Start(GameType gameType)
    {
        var starter = new CampaignGameStarter();
        ((MBSubModuleBase)new SubModule()).OnGameStart(new Game(gameType), starter);
        return starter;
    }

    private static string Win(CharacterObject winner, Clan owner)
    {
        SubModule.OwningClanChance = 100;
        SubModule.KindomClanChance = 100;
        SubModule.ShouldReport = true;
        // A new event drops listeners added by earlier calls, so only this call's behaviour hears
        // the win, and it hears it once.
        CampaignEvents.TournamentWon = new CampaignEvent<CharacterObject, Town>();
        foreach (var behavior in Start(new Campaign()).Behaviors)
        {
            behavior.RegisterEvents();
        }

        var output = new StringWriter();
        // Console output is captured for the message and is not restored afterwards.
        Console.SetOut(output);
        CampaignEvents.TournamentWon.Invoke(winner, new Town { OwnerClan = owner });
        return output.ToString();
    }

    private static Clan NewClan(string name, Kingdom kingdom) => new Clan { Name = name, Leader = new Hero(), Kingdom = kingdom };

    private static int Relation(Hero hero) => CharacterRelationManager.GetHeroRelation(Hero.MainHero, hero);
}
