using Xunit;
using UnityEngine;

public class DeckTests : World
{
    static void Dump(string f) { System.IO.File.WriteAllText("/tmp/scratch/" + f, UnityEngine.Host.Look()); }
    static string Doors() { var t = Host.Find("TopDoor"); var b = Host.Find("BottomDoor"); return (t==null? "null" : ((RectTransform)t.transform).anchoredPosition.ToString()) + " " + (b==null?"null":((RectTransform)b.transform).anchoredPosition.ToString()) + " active " + (Host.Find("LoadingScreen") != null) + "\n"; }
    [Fact]
    public void Explore()
    {
        var log = new System.Text.StringBuilder();
        log.Append("start " + Doors());
        Dump("0start");
        var r = ExistingPlayer("bob");
        r.VictoryPoints = 10; r.KillCounts[1] = 5; r.KillCounts[2] = 2; r.DeathCounts[3] = 4; r.CitiesCaptured = 7; r.CitiesLost = 3; r.CardUsages[2] = 9; r.CardUsages[1] = 4;
        ExistingPlayer("carl").Elo = 1500;
        var d = ExistingPlayer("dan"); d.Elo = 1300; d.Win = 2; d.Draw=1; d.Lost=3;
        r.Win = 1; r.Lost = 2;
        Login("bob");
        log.Append("login " + Doors());
        Do("press TournamentButton"); log.Append("tourn1 " + Doors());
        Do("wait 1"); log.Append("tourn2 " + Doors());
        Dump("0tourn");
        Do("press CancelSearchButton"); log.Append("cancel1 " + Doors());
        Do("wait 2"); log.Append("cancel2 " + Doors());
        log.Append("mute " + MainMenu.instance.muteAudio + AudioListener.pause + "\n");
        Do("press SoundButton"); log.Append("mute " + MainMenu.instance.muteAudio + AudioListener.pause + "\n");
        for (int i = 0; i < 30; i++) { Do("wait 1"); log.Append(i + " " + TextOf("InfoText") + "\n"); }
        Do("press ProfileButton", "wait 1");
        Dump("1profile");
        Do("press ModalBackground", "wait 1");
        Do("press RankingToggle", "wait 1");
        Dump("2ranking");
        foreach (var e in Object.FindObjectsOfType<RankingEntry>()) log.Append(e.name + " " + e.nameText.text + " " + e.GetComponent<UnityEngine.UI.Image>().color + "\n");
        Do("press CraftingToggle", "wait 1");
        Dump("3craft");
        Do("press RecipeDetailsButton#1", "wait 1");
        Dump("4details");
        Do("press StartCraftingButton", "wait 1");
        Dump("5started");
        log.Append("notif " + string.Join(",", NotificationController.Instance.Scheduled.Keys) + "\n");
        System.Threading.Thread.Sleep(3100);
        Do("wait 1");
        Dump("6done");
        Do("wait 1");
        Dump("7done");
        System.IO.File.WriteAllText("/tmp/scratch/log", log.ToString());
        System.IO.File.WriteAllText("/tmp/scratch/exc", string.Join("\n", UnityEngine.Engine.Exceptions));
    }
}
