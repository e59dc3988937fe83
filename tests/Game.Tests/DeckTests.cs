using Xunit;
using UnityEngine;
using System.Linq;

public class DeckTests : World
{
    static void Dump(string f) { System.IO.File.WriteAllText("/tmp/scratch/" + f, UnityEngine.Host.Look()); }
    static string Names() => string.Join(",", Find("AllCards").GetComponentsInChildren<CardViewManagement>().Select(v => v.cardNameText.text + "=" + v.amountText.text));
    [Fact]
    public void Explore()
    {
        var log = new System.Text.StringBuilder();
        ExistingPlayer("bob");
        var amy = ExistingPlayer("amy");
        amy.Cards.AddRange(Mod.Instance.InitialCardInventory);
        amy.Deck.AddRange(new[] { 1, 1, 1, 1, 1, 1, 1, 1, 30, 30, 30, 31, 32, 33, 10 });
        Login("bob");
        log.AppendLine("bob " + PlayerPrefs.GetString("deckbob"));
        Do("press LogoutButton", "wait 1");
        Login("amy");
        log.AppendLine("amy " + PlayerPrefs.GetString("deckamy") + " server " + string.Join(",", amy.Deck));
        Do("press DeckToggle", "wait 1");
        log.AppendLine(Names());
        Do("press UnitsToggle", "wait 1"); log.AppendLine("U " + Names());
        Do("press SpecialAttacksToggle", "wait 1"); log.AppendLine("US " + Names());
        Do("press UnitsToggle", "wait 1"); log.AppendLine("S " + Names());
        Do("press SpecialAttacksToggle", "wait 1"); log.AppendLine("- " + Names());
        Do("press BuildingsToggle", "wait 1"); log.AppendLine("B " + Names());
        Do("press BuildingsToggle", "press ResourcesToggle", "wait 1"); log.AppendLine("R " + Names());
        Do("press ResourcesToggle", "wait 1");
        Do("press CraftingToggle", "wait 1", "press RecipeDetailsButton#1", "wait 1", "press StartCraftingButton", "wait 1");
        log.AppendLine("started " + string.Join(",", amy.Cards) + " events " + amy.ScheduledEvents.Count);
        Do("press CancelCraftingButton", "wait 1");
        log.AppendLine("cancel " + string.Join(",", amy.Cards) + " events " + amy.ScheduledEvents.Count);
        Dump("cancel");
        System.IO.File.WriteAllText("/tmp/scratch/log", log.ToString());
        System.IO.File.WriteAllText("/tmp/scratch/exc", string.Join("\n", UnityEngine.Engine.Exceptions));
    }
}
