/*
 * Checks where a fresh boot leaves the shared game: the core localization config and the default
 * profile appear in the log, FE_Lodge is loaded in Lodge mode, and the profile starts with soft
 * currency above zero.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class BootTests
{
    readonly Game game;

    public BootTests(Game game)
    {
        this.game = game;
    }

    [Fact]
    public void BootLoadsConfigsAndDefaultProfileAndReachesTheLodge()
    {
        Assert.Contains(game.Log, l => l.Contains("Loaded Core/Config/Default/LocalizationCore.xml"));
        Assert.Contains(game.Log, l => l.Contains("DefaultPlayerProfile.xml"));
        Assert.Equal("FE_Lodge", Application.loadedLevelName);
        Assert.Equal(Globals.EGameMode.Lodge, Globals.sGameMode);
        Assert.True(Game.profile.softCurrency > 0);
    }
}
