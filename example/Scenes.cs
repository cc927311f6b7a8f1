// The game's two scenes, built in code for the stand-in engine: the objects, fields and buttons the scripts use.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes in code. Register maps index 0 to the main menu builder and index 1
/// to the battle builder, and adds five flag textures to Resources. Each builder creates
/// GameObjects, adds components, fills their fields and attaches persistent button listeners.
/// Common supplies the parts both scenes share: the camera, event system, value and score objects,
/// and the sound controller with its clips and toggle buttons. Panels are filled with children
/// first and switched off afterwards, and the battle's cell template lives under an inactive
/// Prefabs root that WorldGenerator copies.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Index 0 is the scene Host.Start loads first; the restart buttons load index 1.
        SceneManager.AddScene("MainMenuScene", 0, BuildMainMenu);
        SceneManager.AddScene("BattleScene", 1, BuildBattle);
        // The textures are registered under the names Flags/flag_01 to Flags/flag_05.
        for (int i = 1; i <= 5; i++)
            Resources.Register("Flags/flag_0" + i, new Texture());
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, so the child takes its local transform as
    /// it is. The active flag is applied last.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        if (tag != null)
            go.tag = tag;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Always creates an active object holding a single new T.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    static Text MakeText(string name, Transform parent, string text)
    {
        var label = Make<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, UnityAction call)
    {
        var button = Make<Button>(name, parent);
        // A null call leaves the button without listeners so the caller can attach its own.
        if (call != null)
            button.onClick.AddPersistentListener(call);
        return button;
    }

    /// <summary>
    /// Puts a Button, an Image and a T on one object. The button comes back through out so the
    /// caller can wire its click to a method of T.
    /// </summary>
    static T MakeButton<T>(string name, Transform parent, out Button button) where T : Component
    {
        button = MakeButton(name, parent, null);
        button.gameObject.AddComponent<Image>();
        return button.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// toMainMenu picks GoToMainMenu; otherwise the click loads scene index 1, which restarts the
    /// battle.
    /// </summary>
    static void MakeLoadButton(string name, Transform parent, bool toMainMenu)
    {
        var button = MakeButton(name, parent, null);
        var loader = button.gameObject.AddComponent<LoadSceneOnClick>();
        // The cast gives the conditional one delegate type for both the method group and the
        // lambda.
        button.onClick.AddPersistentListener(toMainMenu ? (UnityAction)loader.GoToMainMenu : () => loader.LoadByIndex(1));
    }

    /// <summary>
    /// Options are added in the order given, so a dropdown's value is an index into this list.
    /// </summary>
    static Dropdown MakeDropdown(string name, params string[] options)
    {
        var dropdown = Make<Dropdown>(name);
        foreach (var option in options)
            dropdown.options.Add(new Dropdown.OptionData(option));
        return dropdown;
    }

    static AudioClip Clip(string name)
    {
        var clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    /// <summary>
    /// A help panel whose text comes from a TextAsset. It starts inactive and help buttons open it.
    /// </summary>
    static GameObject MakeHelp(string name, Transform parent)
    {
        var help = Make<HelpContentLoader>(name, parent);
        help.gameObject.AddComponent<Text>();
        help.source = new TextAsset("Each turn: place your reinforcements on your cells, then tap a cell of yours and a neighbour"
            + " to occupy, transfer or attack; end the turn with Next Turn. Take every enemy castle to win.");
        help.gameObject.SetActive(false);
        return help.gameObject;
    }

    /// <summary>
    /// Builds the parts both scenes need and returns the main camera, with the event system through
    /// out.
    /// </summary>
    static Camera Common(out EventSystem eventSystem)
    {
        var camera = Make<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        camera.orthographic = true;
        // An orthographic view 40 units high. The negative near plane keeps geometry up to 500
        // units behind the camera inside the view, and the 60 degree tilt on x looks down onto the
        // map.
        camera.orthographicSize = 40;
        camera.nearClipPlane = -500;
        camera.transform.rotation = Quaternion.Euler(60, 0, 0);
        eventSystem = Make<EventSystem>("EventSystem");
        Make<GameValues>("GameValues");
        Make<Score>("Score");
        var sound = Make<SoundController>("SoundController");
        // Music and effects get separate AudioSources as children of the controller; only the
        // music source fades in.
        sound.MusicSource = Make<AudioSource>("Music", sound.transform);
        sound.MusicSource.gameObject.AddComponent<AudioFadeIn>();
        sound.FXSource = Make<AudioSource>("FX", sound.transform);
        sound.WelcomeTune = Clip("WelcomeTune");
        sound.GameWin = Clip("GameWin");
        sound.GameLost = Clip("GameLost");
        sound.Movement = Clip("Movement");
        sound.Upgrade = Clip("Upgrade");
        sound.BattleLost = Clip("BattleLost");
        sound.Click = Clip("Click");
        sound.BattleSounds = new[] { Clip("Battle1"), Clip("Battle2"), Clip("Battle3") };
        Button button;
        // The same out variable is reused for both buttons, and each button's GameObject is stored
        // on the controller.
        MakeButton<ButtonToggle>("MusicButton", sound.transform, out button);
        button.onClick.AddPersistentListener(sound.ToggleMusic);
        sound.MusicButton = button.gameObject;
        MakeButton<ButtonToggle>("FXButton", sound.transform, out button);
        button.onClick.AddPersistentListener(sound.ToggleFX);
        sound.FXButton = button.gameObject;
        return camera;
    }

    static void BuildMainMenu()
    {
        EventSystem eventSystem;
        Common(out eventSystem);
        var level = MakeDropdown("LevelDropdown", "easy", "normal", "hard");
        var mapSize = MakeDropdown("MapSizeDropdown", "small", "medium", "large");
        // The map size starts at index 1, "medium".
        mapSize.value = 1;
        var enemies = MakeDropdown("EnemiesDropdown");
        // The enemies dropdown is created with no options and its component is handed the map size
        // dropdown.
        enemies.gameObject.AddComponent<EnemiesDropdown>().MapSizeDropdown = mapSize;

        var newGame = MakeButton("NewGameButton", null, null);
        var loader = newGame.gameObject.AddComponent<NewGameLoader>();
        loader.LevelDropdown = level;
        loader.MapSizeDropdown = mapSize;
        loader.EnemiesDropdown = enemies;
        // The New Game button reads the three dropdowns through the loader's fields.
        newGame.onClick.AddPersistentListener(loader.NewGame);
        // Gives the New Game button initial selection through the event system.
        var select = eventSystem.gameObject.AddComponent<SelectOnInput>();
        select.eventSystem = eventSystem;
        select.selectedObject = newGame.gameObject;

        var scores = Make<HighscoresController>("Highscores");
        var panel = Make("ContentPanel", scores.transform);
        // One label per score key, named after the key and showing "-" until filled.
        foreach (var key in Score.Keys)
            MakeText(key, panel.transform, "-");
        MakeButton("ClearButton", scores.transform, scores.Clear);
        MakeButton("HighscoresBackButton", scores.transform, () => scores.gameObject.SetActive(false));
        // The panel is switched off only after its children exist; HighscoresButton switches it
        // back on.
        scores.gameObject.SetActive(false);
        MakeButton("HighscoresButton", null, () => scores.gameObject.SetActive(true));

        // The help panel is a root object, so HelpButton and HelpBackButton simply switch it on
        // and off.
        var help = MakeHelp("Help", null);
        MakeButton("HelpBackButton", help.transform, () => help.SetActive(false));
        MakeButton("HelpButton", null, () => help.SetActive(true));

        var quit = MakeButton("QuitButton", null, null);
        quit.onClick.AddPersistentListener(quit.gameObject.AddComponent<QuitOnClick>().Quit);
        Make<Text>("Credits").gameObject.AddComponent<CreditsController>();
    }

    /// <summary>
    /// The battle scene: the shared parts plus a UI camera, pause and game-over menus, a dialog,
    /// the HUD, the cell template and the battle field.
    /// </summary>
    static void BuildBattle()
    {
        EventSystem eventSystem;
        var camera = Common(out eventSystem);
        // The UI camera is a child of the main camera, so it moves and turns with it.
        var uiCamera = Make<Camera>("UICamera", camera.transform);
        uiCamera.orthographic = true;
        // InputControls sits on the main camera and is given both cameras here and the menus
        // further down.
        var input = camera.gameObject.AddComponent<InputControls>();
        input.Camera = camera;
        input.UICamera = uiCamera;

        // The pause menu carries a TimeStopper and starts inactive; Resume hides it again.
        var menu = Make<TimeStopper>("MainMenu").gameObject;
        var helpMenu = MakeHelp("HelpMenu", null);
        MakeButton("ResumeButton", menu.transform, () => menu.SetActive(false));
        MakeButton("HelpButton", menu.transform, () => helpMenu.SetActive(true));
        MakeLoadButton("RestartButton", menu.transform, false);
        MakeLoadButton("MainMenuButton", menu.transform, true);
        var quit = MakeButton("QuitButton", menu.transform, null);
        quit.onClick.AddPersistentListener(quit.gameObject.AddComponent<QuitOnClick>().Quit);
        menu.SetActive(false);

        var gameOver = Make<GameOverMenuController>("GameOverMenu");
        // The title, rounds and score labels start with fixed or empty text and are handed to the
        // game-over controller.
        gameOver.TextTitle = MakeText("Title", gameOver.transform, "");
        gameOver.TextTurns = MakeText("Rounds", gameOver.transform, "");
        gameOver.TextHighScore = MakeText("NewHighscore", gameOver.transform, "new highscore!");
        gameOver.TextPreviousScore = MakeText("PreviousScore", gameOver.transform, "best so far: ");
        MakeLoadButton("GameOverMainMenuButton", gameOver.transform, true);
        MakeLoadButton("GameOverRestartButton", gameOver.transform, false);
        gameOver.gameObject.SetActive(false);

        // The feedback menu is created inactive directly by Make and has no children.
        var feedback = Make("FeedbackMenu", null, false);
        var dialog = Make<GenericConfirmationDialog>("GenericMenu");
        dialog.MessageText = MakeText("Message", dialog.transform, "");
        // Both answers close the dialog.
        dialog.YesButton = MakeButton("Yes", dialog.transform, () => dialog.gameObject.SetActive(false));
        dialog.NoButton = MakeButton("No", dialog.transform, () => dialog.gameObject.SetActive(false));
        dialog.gameObject.SetActive(false);
        input.MainMenu = menu;
        input.GameOverMenu = gameOver.gameObject;
        input.FeedbackMenu = feedback;
        input.HelpMenu = helpMenu;
        input.GenericMenu = dialog.gameObject;

        var ui = Make<UI>("UI");
        // The turn label is nested UI/OSD/InfoBanner/CurrentTurnLabel.
        MakeText("CurrentTurnLabel", Make("InfoBanner", Make("OSD", ui.transform).transform).transform, "");
        var nextTurn = MakeButton("NextTurnButton", ui.transform, null);
        nextTurn.gameObject.AddComponent<Animator>();
        // The Next Turn button carries an Animator and a NextTurnButton whose StopAnimation runs
        // on click.
        nextTurn.onClick.AddPersistentListener(nextTurn.gameObject.AddComponent<NextTurnButton>().StopAnimation);
        ui.nextTurnButton = nextTurn;
        var tile = Make<UIPlayerTile>("PlayerTile", Make("Tiles", ui.transform).transform);
        tile.gameObject.AddComponent<Image>();
        tile.label = MakeText("Army", tile.transform, "");
        // The player tile is a template on the HUD and starts inactive.
        tile.gameObject.SetActive(false);
        ui.playerTile = tile;
        var spinner = Make<SpinnerController>("Spinner", ui.transform);
        Make<Image>("Content", spinner.transform);
        Button button;
        var speed = MakeButton<AISpeedController>("AISpeed", ui.transform, out button);
        button.onClick.AddPersistentListener(speed.Toggle);
        var follow = MakeButton<FollowActionController>("FollowAction", ui.transform, out button);
        button.onClick.AddPersistentListener(follow.Toggle);
        var tutorial = MakeText("Tutorial", ui.transform, "Tap your castle, then a cell next to it to move there."
            + " End your turn with the Next Turn button.");
        // The tutorial label carries the UILabel tag.
        tutorial.gameObject.tag = "UILabel";
        var doNotShow = Make<Toggle>("DoNotShowAgain", tutorial.transform);
        doNotShow.isOn = false;
        // The dismiss button passes the "do not show again" toggle, created off, to DestroyHelp.
        MakeButton("DismissButton", tutorial.transform, () => ui.DestroyHelp(doNotShow));
        input.Tutorial = tutorial.gameObject;
        var cameraControls = Make<CameraControls>("CameraControls", ui.transform);
        MakeButton("RotateLeftButton", cameraControls.transform, cameraControls.onRotateLeft);
        MakeButton("RotateRightButton", cameraControls.transform, cameraControls.onRotateRight);
        // The centre button calls InputControls to centre the camera on the player's castle.
        MakeButton("CenterCamera", ui.transform, input.CenterCameraOnPlayerCastle).gameObject.AddComponent<CenterCameraButton>();

        // The inactive Prefabs root keeps the template cell and its tile objects out of play; the
        // generator makes copies of the cell.
        var prefabs = Make("Prefabs", null, false).transform;
        var cell = Make<Cell>("Cell", prefabs);
        cell.gameObject.AddComponent<Animator>();
        cell.gameObject.AddComponent<TeamColorManager>();
        // Each cell knows all three land variants; only the plain tile carries the selection,
        // army, label and nature children.
        cell.PlainTile = MakePlainTile(prefabs);
        cell.MountainTile = Make("MountainTile", prefabs);
        cell.WaterTile = Make("WaterTile", prefabs);
        cell.castleObject = Make("Castle", prefabs);
        // The castle banner is made without smoke; the castle has two smoke objects of its own,
        // both starting off.
        MakeBanner(cell.castleObject.transform, false);
        Make("Smoke1", cell.castleObject.transform, false);
        Make("Smoke2", cell.castleObject.transform, false);
        cell.fortPrefab = Make("Fort", prefabs);
        // All three land variants get a LandCreationAnimator.
        foreach (var land in new[] { cell.PlainTile, cell.MountainTile, cell.WaterTile })
            land.AddComponent<LandCreationAnimator>();

        // The field object carries the mesh components that HexMesh fills, the generator with its
        // cell template, BattleField with the dialog, and GameLogic.
        var field = Make("BattleField");
        field.AddComponent<MeshFilter>();
        field.AddComponent<MeshRenderer>();
        field.AddComponent<HexMesh>();
        field.AddComponent<WorldGenerator>().cellPrefab = cell;
        field.AddComponent<BattleField>().genericConfirmationDialog = dialog.gameObject;
        field.AddComponent<GameLogic>();
    }

    /// <summary>
    /// A tagged unit-count banner with an Animator and a label that faces the camera; smoke is
    /// added only on request and starts off.
    /// </summary>
    static void MakeBanner(Transform parent, bool smoke)
    {
        var banner = Make<Banner>("Banner", parent);
        banner.gameObject.tag = "UnitCountBanner";
        banner.gameObject.AddComponent<Animator>();
        banner.BannerLabel = MakeText("Count", banner.transform, "");
        banner.BannerLabel.gameObject.AddComponent<CameraFacingLabel>();
        if (smoke)
            Make("Smoke", banner.transform, false);
    }

    /// <summary>
    /// The plain tile's tree: an inactive selection marker, an inactive army group with five tents,
    /// a banner and a new-units label, a hidden target label, random nature objects, and tagged
    /// Land and Flag renderers.
    /// </summary>
    static GameObject MakePlainTile(Transform prefabs)
    {
        var tile = Make("PlainTile", prefabs);
        Make("Selection", tile.transform, false);
        var army = Make("Army", tile.transform, false);
        var tents = Make<TentManager>("Tents", army.transform);
        for (int i = 1; i <= 5; i++)
            Make("Tent" + i, tents.transform);
        MakeBanner(army.transform, true);
        var newUnits = Make<NewUnitsController>("NewUnits", army.transform);
        newUnits.gameObject.AddComponent<Text>();
        newUnits.gameObject.AddComponent<Animator>();
        var label = Make<TargetTypeLabel>("TargetLabel", tile.transform);
        label.image = label.gameObject.AddComponent<Image>();
        // The score text sits under the target label, and both start inactive.
        var score = Make<SuccessScoreController>("AttackScore", label.transform);
        score.text = score.gameObject.AddComponent<Text>();
        score.gameObject.SetActive(false);
        label.gameObject.SetActive(false);
        var nature = Make<CountRandomizer>("Nature", tile.transform);
        for (int i = 1; i <= 3; i++)
            Make<RotationRandomizer>("Tree" + i, nature.transform);
        // Three trees and a rock get random rotation, and the rock may also be hidden.
        Make<RotationRandomizer>("Rock", nature.transform).gameObject.AddComponent<VisibilityRandomizer>();
        // Land and Flag are tagged, so they can be found by tag rather than by name.
        Make("Land", tile.transform, true, "Land").AddComponent<MeshRenderer>();
        Make("Flag", tile.transform, true, "Flag").AddComponent<MeshRenderer>();
        return tile;
    }
}
