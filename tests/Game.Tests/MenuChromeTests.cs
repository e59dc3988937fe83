/*
 * Checks the menu's chrome. It covers the toggles that swap one panel for another, the modal
 * background that closes a popup, the sound button, the loading screen's doors and the rotating
 * info line. DoorPosition reads a door's anchored position; (0,0) is where the doors rest before
 * login and after loading.
 */
using UnityEngine;
using Xunit;

public class MenuChromeTests : World
{
    private static Vector2 DoorPosition(string door)
    {
        return ((RectTransform)Find(door).transform).anchoredPosition;
    }

    [Fact]
    public void MenuTogglesSwitchViewsModalBackgroundClosesPopupsAndSoundToggles()
    {
        ExistingPlayer("bob");
        Login("bob");
        Assert.NotNull(Find("ArenaPanel"));

        Do("press RankingToggle");
        Assert.NotNull(Find("RankingPanel"));
        Assert.Null(Find("ArenaPanel"));
        Do("press CraftingToggle");
        Assert.NotNull(Find("CraftingPanel"));
        Assert.Null(Find("RankingPanel"));
        Do("press ArenaToggle");
        Assert.NotNull(Find("ArenaPanel"));
        Assert.Null(Find("CraftingPanel"));

        Do("press ProfileButton", "wait 1");
        Assert.NotNull(Find("ProfilePanel"));
        Do("press ModalBackground", "wait 1");
        Assert.Null(Find("ProfilePanel"));
        Assert.Null(Find("ModalBackground"));

        // Sound starts muted, in both the menu flag and the global audio listener, and each press
        // flips both.
        Assert.True(MainMenu.instance.muteAudio);
        Assert.True(AudioListener.pause);
        Do("press SoundButton");
        Assert.False(MainMenu.instance.muteAudio);
        Assert.False(AudioListener.pause);
        Do("press SoundButton");
        Assert.True(MainMenu.instance.muteAudio);
        Assert.True(AudioListener.pause);
    }

    [Fact]
    public void LoadingScreenDoorsCloseWhileLoadingAndOpenAfter()
    {
        ExistingPlayer("bob");
        Assert.Equal(new Vector2(0f, 0f), DoorPosition("TopDoor"));
        Assert.Equal(new Vector2(0f, 0f), DoorPosition("BottomDoor"));

        Login("bob");
        Assert.Null(Find("LoadingScreen"));

        Do("press TournamentButton");
        Assert.NotNull(Find("LoadingScreen"));
        // Just after the press the top door is above its rest position and the bottom one below
        // it; a second later both are back at (0,0).
        Assert.True(DoorPosition("TopDoor").y > 0f && DoorPosition("BottomDoor").y < 0f); // closing
        Do("wait 1");
        Assert.Equal(new Vector2(0f, 0f), DoorPosition("TopDoor"));
        Assert.Equal(new Vector2(0f, 0f), DoorPosition("BottomDoor"));

        Do("press CancelSearchButton", "wait 1");
        Assert.Null(Find("LoadingScreen"));
    }

    [Fact]
    public void InfoTextRotatesOnlinePlayersAndTips()
    {
        ExistingPlayer("bob");
        Login("bob");
        Do("wait 1");
        // The info line starts with the online player count. 24 s later it shows a tip from the
        // rotator's list, and 7 s after that the count again.
        Assert.Matches("^Online Players: [1-9][0-9]*$", TextOf("InfoText"));

        Do("wait 24");
        Assert.Contains(TextOf("InfoText"), Find("InfoText").GetComponent<InfoTextRotator>().infoList);

        Do("wait 7");
        Assert.Matches("^Online Players: [1-9][0-9]*$", TextOf("InfoText"));
    }
}
