using GameSparks.Api;
using GameSparks.Api.Requests;
using UnityEngine;
using Xunit;

public class LoginTests : World
{
    private static bool ArenaShown()
    {
        // Both conditions are needed. The arena button alone does not prove that the login panel
        // has closed.
        return Find("FindOpponentButton") != null && Find("LoginPanel") == null;
    }

    [Fact]
    public void LoginLoadsThePlayersDataAndShowsTheArena()
    {
        ExistingPlayer("bob").Cards.AddRange(new[] { 1, 1, 2 });

        Login("bob");

        Assert.True(ArenaShown());
        Assert.Equal("bob", DataManager.Instance.GetPlayerName());
        Assert.Equal(3, DataManager.Instance.PlayerInventoryData.Data.cards.Length);
        Assert.Equal(2, DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(1));
    }

    [Fact]
    public void ARequestRefusedBeforeLoginDoesNotBlockTheLogin()
    {
        ExistingPlayer("bob");
        // Opens the profile before anyone is signed in, so its request is refused.
        Do("press ProfileButton", "wait 1");

        Login("bob");

        Assert.True(ArenaShown());
    }

    [Fact]
    public void WrongPasswordShowsTheErrorAndKeepsTheLoginPanel()
    {
        ExistingPlayer("bob");

        Login("bob", "wrong");

        Assert.Equal("* Username password does not match", TextOf("LoginError"));
        Assert.NotNull(Find("LoginButton"));
        Assert.Null(Find("FindOpponentButton"));
        Assert.False(GameSparksManager.Instance.authenticated);
    }

    [Fact]
    public void AClientStillSignedInAtStartLogsInByItself()
    {
        // The player registers straight through the API, so the client is already signed in before
        // Program.Start runs.
        Engine.Reset();
        new RegistrationRequest().SetUserName("bob").SetDisplayName("bob").SetPassword("secret").Send(response => { });
        GameSparksServer.Instance.FindPlayerByName("bob").TutorialHasFinished = 1;
        Program.Start();

        Do("wait 1");

        Assert.True(ArenaShown());
        Assert.True(GameSparksManager.Instance.authenticated);
        Assert.Equal(GameSparksServer.Instance.FindPlayerByName("bob").UserId, DataManager.Instance.GetGameSparksID());
    }

    [Fact]
    public void LogoutSignsOutAndShowsTheLoginPanel()
    {
        ExistingPlayer("bob");
        Login("bob");

        Do("press LogoutButton", "wait 1");

        Assert.NotNull(Find("LoginPanel/LoginButton"));
        Assert.False(GameSparks.Core.GS.Authenticated);
        Assert.False(GameSparksManager.Instance.authenticated);
        // Marked dirty so that the next login loads fresh data, which is what
        // AfterLogoutTheNextPlayerGetsOnlyHisOwnData relies on.
        Assert.True(DataManager.Instance.PlayerInventoryData.Dirty);
    }

    [Fact]
    public void AfterLogoutTheNextPlayerGetsOnlyHisOwnData()
    {
        ExistingPlayer("bob").Cards.AddRange(new[] { 1, 1, 1 });
        ExistingPlayer("carol").Cards.AddRange(new[] { 2 });
        Login("bob");
        Do("press LogoutButton", "wait 1");

        Login("carol");

        Assert.True(ArenaShown());
        Assert.Equal("carol", DataManager.Instance.GetPlayerName());
        Assert.Equal(0, DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(1));
        Assert.Equal(1, DataManager.Instance.PlayerInventoryData.Data.GetInventoryAmount(2));
    }

    [Fact]
    public void ANewerModVersionOnTheServerRefusesTheLogin()
    {
        ExistingPlayer("bob");
        // The server's mod version is newer than the client's. The login must fail and the server
        // value must stay unchanged.
        GameSparksServer.Instance.ModVersion = Mod.Instance.VersionID + 1;

        Login("bob");

        Assert.Equal("* Update your client to login", TextOf("LoginError"));
        Assert.Null(Find("FindOpponentButton"));
        Assert.False(GameSparks.Core.GS.Authenticated);
        Assert.Equal(Mod.Instance.VersionID + 1, GameSparksServer.Instance.ModVersion);
    }

    [Fact]
    public void AnOlderModVersionOnTheServerIsRaisedToTheClients()
    {
        ExistingPlayer("bob");
        // The server's mod version is older. The login succeeds and raises the server value to the
        // client's version.
        GameSparksServer.Instance.ModVersion = Mod.Instance.VersionID - 1;

        Login("bob");

        Assert.True(ArenaShown());
        Assert.Equal(Mod.Instance.VersionID, GameSparksServer.Instance.ModVersion);
    }
}
