// Plays the game's part: loads the module that SubModule.xml names, starts a campaign and fires a tournament win.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

// Reads SubModule.xml beside the executable, loads the DLL it names and creates the class it
// names, then calls the hooks in order: OnSubModuleLoad, then OnGameStart with a Campaign. It then
// registers every behaviour the module added and builds a kingdom with three clans (one mercenary)
// plus one foreign clan, and a settlement with two notables. It fires TournamentWon as the player
// in a town owned by the first clan, then prints the player's relation to every clan leader and
// notable.
var folder = AppContext.BaseDirectory;
var subModule = XDocument.Load(Path.Combine(folder, "SubModule.xml")).Descendants("SubModule").First();
// Element and Attribute return null when absent, so a SubModule.xml without DLLName or
// SubModuleClassType (or their value attribute) throws here.
string Value(string name) => subModule.Element(name).Attribute("value").Value;
var module = (MBSubModuleBase)Assembly.LoadFrom(Path.Combine(folder, Value("DLLName"))).CreateInstance(Value("SubModuleClassType"));
module.OnSubModuleLoad();
var starter = new CampaignGameStarter();
module.OnGameStart(new Game(new Campaign()), starter);
// Behaviours only attach their listeners in RegisterEvents, so skipping this loop would make the
// Invoke below reach no one.
foreach (var behavior in starter.Behaviors)
{
    behavior.RegisterEvents();
}

// Must be set before Invoke, since IsPlayerCharacter compares a hero with MainHero.
Hero.MainHero = new Hero();
var kingdom = new Kingdom();
var owner = new Clan { Name = "Owner clan", Leader = new Hero(), Kingdom = kingdom };
new Clan { Name = "Other clan", Leader = new Hero(), Kingdom = kingdom };
new Clan { Name = "Mercenary clan", Leader = new Hero(), Kingdom = kingdom, IsClanTypeMercenary = true };
new Clan { Name = "Foreign clan", Leader = new Hero(), Kingdom = new Kingdom() };
// Both notables start with no stored relation, so they print 0 unless the win changes them.
Settlement.CurrentSettlement = new Settlement { Notables = { new Hero(), new Hero() } };
CampaignEvents.TournamentWon.Invoke(Hero.MainHero.CharacterObject, new Town { OwnerClan = owner });

void Print(string name, Hero hero) => Console.WriteLine($"{name}: {CharacterRelationManager.GetHeroRelation(Hero.MainHero, hero)}");
Clan.All.ForEach(clan => Print(clan.Name, clan.Leader));
Settlement.CurrentSettlement.Notables.ForEach(notable => Print("Notable", notable));
