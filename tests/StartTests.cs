/*
 * Starts the game against a server that reports version 0.0.0, then asserts that the client calls
 * check_version, shows message 11, never calls check_login_3 and stays on the Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Game")]
public class StartTests
{
    readonly GameFixture game;

    public StartTests(GameFixture game)
    {
        this.game = game;
        game.ResetWorld();
    }

    [Fact]
    public void ServerUnderMaintenanceShowsMessage11AndStaysOnTitle()
    {
        game.Server.VersionOverride = "0.0.0";
        try
        {
            game.StartGame();
            Assert.True(game.RunUntil(() => game.Find<MessageVC>() != null, 15), "no message box");
            Engine.Run(3);
        }
        finally
        {
            // This is reset in finally because the fixture is shared by the whole Game collection,
            // so a failed wait must not leave later tests facing the same version.
            game.Server.VersionOverride = null;
        }

        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Contains(game.Requests, r => r.StartsWith("login/check_version.php"));
        Assert.DoesNotContain(game.Requests, r => r.StartsWith("login/check_login_3.php"));
        Assert.Equal(game.Message(11), game.Find<MessageVC>().textMessage.text);
    }
}
