// Main menu, sound settings, in-game menu, remote settings, editor keys and post-processing, played through the host.
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>
/// Drives the host through its menu and game scenes with the typed commands from Play ("pick",
/// "click", "check", "key", "axis", "wait", "show"). Each test checks the text returned by "show"
/// together with shared singletons, PlayerPrefs, the time scale and the sound sources. Every test
/// begins with Play.MainMenu or Play.Battle, which clear preferences, reset the quit flag and time
/// scale, and start the host again. Parallel runs are disabled for the assembly because these tests
/// share static state. After a scene change a two-second wait comes before any assertion that looks
/// for named objects.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Taps the first plain, unoccupied neighbour of the player's castle, giving a legal occupy
    /// move; First throws if the castle has no such neighbour.
    /// </summary>
    static string OccupyNextToCastle()
    {
        return Play.Tap(Army.PLAYER.Castle.Neighbors.First(n => n.TerrainType == TerrainType.PLAIN && n.OccupyingArmy == Army.NONE));
    }

    [Fact]
    public void NewGameStartsWithThePickedOptions()
    {
        Play.MainMenu();
        // In a fresh menu the enemy count shows 3 from the options 2/3/4; picking map size 0 cuts
        // the choices to 1/2, so the enemy options follow the map size.
        Assert.Contains("EnemiesDropdown: 3 (2/3/4)", Play.Run("show"));
        Assert.Contains("EnemiesDropdown: 2 (1/2)", Play.Run("pick MapSizeDropdown 0", "show"));
        // The new game button can still be found right after the click; it is gone only after the
        // two-second wait.
        Play.Run("pick LevelDropdown 1", "pick EnemiesDropdown 0", "click NewGameButton");
        Assert.NotNull(GameObject.Find("NewGameButton"));
        Play.Run("wait 2");
        Assert.Null(GameObject.Find("NewGameButton"));
        // Level option 1 gives NORMAL, map option 0 gives SMALL and enemy option 0 gives a single
        // enemy.
        Assert.Equal(GameConstants.DifficultyLevel.NORMAL, GameValues.Instance.difficulty);
        Assert.Equal(GameConstants.MapSize.SMALL, GameValues.Instance.mapSize);
        Assert.Equal(1, GameValues.Instance.enemies);
        // On a small map the battlefield has 10 cells per row, the width that Play.Cell and
        // Play.Tap use to index cells.
        Assert.Equal(10, BattleField.Instance.mapSize);
        string shown = Play.Run("show");
        // With one enemy only army B is listed, and army C never appears.
        Assert.Contains("Army: [B] | 5 - 1", shown);
        Assert.DoesNotContain("[C]", shown);
        Assert.Contains("round #1 | player move", shown);
    }

    [Fact]
    public void HighscoresShowTheBestRoundAndClear()
    {
        Play.Battle(0, 0, 0, editor: true);
        Assert.Contains("Title: victory!", Play.Run("key x", "show"));
        Play.Run("click GameOverMainMenuButton", "wait 2", "click HighscoresButton");
        string shown = Play.Run("show");
        Assert.Contains("SE: 1", shown);
        Assert.Contains("SN: -", shown);
        Assert.Contains("SE: -", Play.Run("click ClearButton", "show"));
        Assert.False(PlayerPrefs.HasKey("SE"));
    }

    [Fact]
    public void SoundSettingsAreKeptAndSilenceEffects()
    {
        Play.MainMenu();
        var sound = SoundController.Instance;
        // Music plays by default, and each toggle click writes 0 to its preference key.
        Assert.True(sound.MusicSource.isPlaying);
        Play.Run("click MusicButton", "click FXButton");
        Assert.False(sound.MusicSource.isPlaying);
        Assert.Equal(0, PlayerPrefs.GetInt("music_on"));
        Assert.Equal(0, PlayerPrefs.GetInt("fx_on"));
        Play.Run("pick MapSizeDropdown 0", "pick EnemiesDropdown 0", "click NewGameButton", "wait 2", "click DismissButton");
        // The instance is looked up again once the game scene has loaded, and the music is still
        // off with its toggle shown as inactive.
        sound = SoundController.Instance;
        Assert.False(sound.MusicSource.isPlaying);
        Assert.False(sound.MusicButton.GetComponent<ButtonToggle>().active);
        // With effects off, the occupy move below must not start the effects source.
        OccupyNextToCastle();
        Assert.Contains("A1C", Play.Run("show"));
        Assert.False(sound.FXSource.isPlaying);
        Play.Run("click FXButton", "click NextTurnButton");
        Assert.Equal(1, PlayerPrefs.GetInt("fx_on"));
        // Polls in half-second steps, at most 40 times (20 seconds in all), until the turn cycle
        // is back at reinforcements.
        for (int i = 0; i < 40 && GameLogic.Instance.CurrentTurn != GameLogic.Turn.REINFORCEMENTS; i++)
        {
            Play.Run("wait 0.5");
        }
        // With effects on again, tapping the castle in this phase takes it from A1C to A2C, and
        // the last clip played is named Upgrade.
        Play.Tap(Army.PLAYER.Castle);
        Assert.Contains("A2C", Play.Run("show"));
        Assert.Equal("Upgrade", sound.FXSource.lastClip.name);
    }

    [Fact]
    public void QuitCreditsHelpAndKeyboardSelection()
    {
        Play.MainMenu();
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        // Nothing is selected at first, and moving the vertical axis selects the new game button,
        // so keyboard navigation has a place to start.
        Play.Run("axis Vertical 1 0.1");
        Assert.Same(GameObject.Find("NewGameButton"), EventSystem.current.currentSelectedGameObject);
        string shown = Play.Run("click HelpButton", "show");
        Assert.Contains("Credits:  |  <i>Designed and developed by Alex Sample</i> | [v" + Application.version + ".2018]", shown);
        Assert.Contains("Help: Each turn: place your reinforcements", shown);
        // Quitting shows only as the quitRequested flag, which Play.MainMenu resets before each
        // test.
        Assert.False(Application.quitRequested);
        Play.Run("click QuitButton");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void InGameMenuPausesRestartsAndGoesBack()
    {
        Play.Battle(0, 0, 0);
        // The tutorial is dismissed with its checkbox ticked, so it stays hidden after the restart
        // further down.
        Play.Run("check DoNotShowAgain on", "click DismissButton");
        OccupyNextToCastle();
        Assert.Contains("Army: [A] | 5 - 2", Play.Run("show"));
        // Escape pauses the game and sets the time scale to 0. Both the Resume button and a second
        // Escape close the pause menu again.
        string shown = Play.Run("key Escape", "show");
        Assert.Contains("(paused)", shown);
        Assert.Contains("ResumeButton", shown);
        Assert.Equal(0f, Time.timeScale);
        Assert.DoesNotContain("(paused)", Play.Run("click ResumeButton", "show"));
        Assert.DoesNotContain("(paused)", Play.Run("key Escape", "key Escape", "show"));
        // Restart undoes the occupy made above and restores the earlier army line, with neither
        // the tutorial nor the pause menu shown.
        shown = Play.Run("key Escape", "click RestartButton", "show");
        Assert.Contains("Army: [A] | 5 - 1", shown);
        Assert.DoesNotContain("Tutorial", shown);
        Assert.DoesNotContain("(paused)", shown);
        // Going to the main menu from the pause menu restores time scale 1, and the fader is
        // removed once the menu has loaded.
        Play.Run("key Escape", "click MainMenuButton", "wait 2");
        Assert.NotNull(GameObject.Find("NewGameButton"));
        Assert.Null(GameObject.Find("Fader"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RemoteSettingsChangeTablesAndRefuseBadValues()
    {
        Play.Battle(0, 0, 0);
        // The culture is saved first so the finally block can restore it even when an assert
        // fails.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Remote values use a dot, also where the device's locale writes a comma.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            // Each key holds three semicolon-separated values, and at level option 0 the first one
            // of each is read.
            RemoteSettings.Set("AI_Dumbness", "0.5;0.4;0.3");
            RemoteSettings.Set("Attack_bonus", "2;1;0");
            RemoteSettings.Set("Defense_bonus", "3;2;1");
            RemoteSettings.RaiseUpdated();
            var values = GameValues.Instance;
            Assert.Equal(0.5f, values.AIDumbness);
            Assert.Equal(2, values.AttackBonus);
            Assert.Equal(3, values.DefenseBonus);
            // A value that is not a number, and lists of two or four values, are refused, so the
            // values from the previous update stay in force.
            RemoteSettings.Set("AI_Dumbness", "x");
            RemoteSettings.Set("Attack_bonus", "1;2");
            RemoteSettings.Set("Defense_bonus", "1;2;3;4");
            RemoteSettings.RaiseUpdated();
            Assert.Equal(0.5f, values.AIDumbness);
            Assert.Equal(2, values.AttackBonus);
            Assert.Equal(3, values.DefenseBonus);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            // Puts back a known set of tables, so tests that run later in the same process do not
            // see the values from this one.
            RemoteSettings.Set("AI_Dumbness", "0.1;0.05;0");
            RemoteSettings.Set("Attack_bonus", "1;0;-1");
            RemoteSettings.Set("Defense_bonus", "1;0;0");
            RemoteSettings.RaiseUpdated();
        }
    }

    [Fact]
    public void EditorKeysEndTheGameAndReload()
    {
        // In editor mode, c leaves army B's line as X while army C's line is unchanged, x shows
        // victory and z shows defeat.
        Play.Battle(0, 0, 1, editor: true);
        string shown = Play.Run("key c", "show");
        Assert.Contains("Army: [B] | X", shown);
        Assert.Contains("Army: [C] | 5 - 1", shown);
        Assert.Contains("Title: victory!", Play.Run("key x", "show"));
        // After the victory title, Space reloads the battle; half a second later the title is gone
        // and army B is back with its starting line.
        shown = Play.Run("key Space", "wait 0.5", "show");
        Assert.DoesNotContain("Title:", shown);
        Assert.Contains("Army: [B] | 5 - 1", shown);
        Assert.Contains("Title: defeat!", Play.Run("key z", "show"));
    }

    [Fact]
    public void PostFxMaterialsAreCachedAndTheWheelSpins()
    {
        Play.MainMenu();
        var factory = new MaterialFactory();
        // Get keeps one material per shader name. The same name returns the same instance, and
        // another name returns a new one. The material is named after the last part of the shader
        // path.
        var bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Blur"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        factory.Dispose();
        // Dispose destroys the cached materials. Unity destroys objects only at the end of the
        // frame, so a zero wait is needed before the overloaded == reports null.
        Play.Run("wait 0");
        Assert.True(bloom == null);
        var wheel = new GameObject("Wheel");
        var body = wheel.AddComponent<Rigidbody>();
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 1000;
        controller.motionVectorRenderer = wheel.AddComponent<MeshRenderer>();
        int motion = Shader.PropertyToID("_MotionAmount");
        // One press gives an angular velocity of -20 on x and a motion amount of 0.2. After
        // holding for 0.2 seconds the values are -100 and 0.25.
        Play.Run("key UpArrow");
        Assert.Equal(-20f, body.angularVelocity.x, 3);
        Assert.Equal(0.2f, controller.motionVectorRenderer.material.GetFloat(motion), 3);
        // The key stays down through the whole wait and is released after it.
        Input.SetKey(KeyCode.UpArrow, true);
        Play.Run("wait 0.2");
        Input.SetKey(KeyCode.UpArrow, false);
        Assert.Equal(-100f, body.angularVelocity.x, 3);
        Assert.Equal(0.25f, controller.motionVectorRenderer.material.GetFloat(motion));
    }
}
