// Battle jobs (5-13, 16 of DESIGN.md), played through the host's BattleScene with typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// A null from Find or GetComponent throws, so each read also requires the label to exist.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// Parts live under the cell's Plain child. Transform.Find reaches inactive children too, which
    /// the activeSelf checks below need.
    /// </summary>
    static GameObject Part(Cell cell, string path) => cell.transform.Find("Plain/" + path).gameObject;

    static bool Plain(Cell cell) => cell.TerrainType == TerrainType.PLAIN;

    static void Start(int level, int size, int enemies)
    {
        Play.Battle(level, size, enemies);
        Play.Run("click DismissButton");
    }

    // Hands a cell to an army as the game's conquest does (owner, units, army totals, tint).
    static void Give(Cell cell, Army army, int units)
    {
        // Nothing is taken off a former owner's totals, so the totals stay right only for a cell
        // that no army held.
        cell.OccupyingArmy = army;
        cell.Units = units;
        army.totalCells++;
        army.totalUnits += units;
        cell.GetComponent<TeamColorManager>().refresh();
    }

    [Fact]
    public void WorldGeneration()
    {
        // i = 0, 1, 2 gives sides of 10, 15 and 20 cells with 3, 4 and 5 castles; Math.Max makes
        // enemies 1, 1 and 2.
        for (int i = 0; i < 3; i++)
        {
            Start(i, i, Math.Max(i, 1));
            var cells = BattleField.Instance.cellsArray;
            int size = 10 + 5 * i;
            Assert.Equal(size * size, cells.Length);
            Assert.Contains(cells, Plain);
            Assert.Contains(cells, c => !Plain(c));
            Assert.Equal(3 + i, cells.Count(c => c.IsCastle));
            Assert.All(Army.Values, a =>
            {
                Assert.True(a.Castle.IsCastle && a.Castle.OccupyingArmy == a && a.Castle.Units == 5);
                Assert.Equal(0, a.Castle.distancesToCastles[a]);
                Assert.All(a.Castle.Neighbors, n => Assert.Equal(1, n.distancesToCastles[a]));
            });
            Assert.All(cells, c => Assert.All(c.Neighbors, n => Assert.Contains(c, n.Neighbors)));
            Assert.Equal(Play.Cell(2, 1), Play.Cell(1, 1).GetNeighbor(HexDirection.E));
            Assert.Equal(6, Play.Cell(1, 1).Neighbors.Count());
            Assert.All(Army.Enemies, a => Assert.NotNull(a.AI));
            // Tapping selects the cell even in fog. Fog appears only on the i == 2 map and never
            // beside the player's castle.
            var far = cells.First(c => Plain(c) && c.distancesToCastles[Army.PLAYER] == 2);
            Play.Tap(far);
            Assert.True(far.selectionObject.activeSelf);
            Assert.Equal(i == 2, far.IsFoggy);
            Assert.Equal(i == 2, cells.Any(c => c.IsFoggy));
            Assert.DoesNotContain(Army.PLAYER.Castle.Neighbors, c => c.IsFoggy);
        }
    }

    [Fact]
    public void TurnCycle()
    {
        Start(0, 0, 0);
        // NoMoreMoves is off during a player move and on at the start of round 2. The spinner
        // child is shown while waiting for opponents and hidden before and after.
        var hint = GameObject.Find("NextTurnButton").GetComponent<Animator>();
        var spinner = GameObject.Find("Spinner").transform.GetChild(0).gameObject;
        Assert.Equal("round #1\nplayer move", Text("CurrentTurnLabel"));
        Assert.False(hint.GetBool("NoMoreMoves") || spinner.activeSelf);
        Play.Run("click NextTurnButton");
        Assert.Equal("round #1\nwaiting for opponents...", Text("CurrentTurnLabel"));
        Assert.True(spinner.activeSelf);
        // Play.Run returns what the commands reported. A button that is not interactable refuses
        // the click, so the turn cannot be ended twice.
        Assert.Equal("NextTurnButton is not interactable\n", Play.Run("click NextTurnButton"));
        Play.Run("wait 10");
        Assert.Equal("round #2\n1 reinforcement", Text("CurrentTurnLabel"));
        Assert.False(spinner.activeSelf);
        Assert.True(hint.GetBool("NoMoreMoves"));
        // This click leaves the round-2 reinforcement step for the player's move.
        Play.Run("click NextTurnButton");
        Assert.Equal("round #2\nplayer move", Text("CurrentTurnLabel"));
        Assert.False(hint.GetBool("NoMoreMoves"));
    }

    // Shortcut: 66 connected cells are given to the player in round 1, for at least 20 reinforcements in round 2.
    [Fact]
    public void Reinforcements()
    {
        Start(0, 1, 0);
        var land = new List<Cell> { Army.PLAYER.Castle };
        // Grows a connected patch out from the castle until it has 66 cells. land.Count < 3 gives
        // 5 units to land[1] and land[2] and 1 to the rest.
        for (int i = 0; land.Count < 66; i++)
        {
            foreach (var n in land[i].Neighbors.Where(n => Plain(n) && n.OccupyingArmy == Army.NONE).Take(66 - land.Count))
            {
                Give(n, Army.PLAYER, land.Count < 3 ? 5 : 1);
                land.Add(n);
            }
        }
        // A fixed seed makes the turn repeatable, so the count can be checked exactly.
        UnityEngine.Random.InitState(1);
        Play.Run("click NextTurnButton", "wait 10");
        Assert.Equal("round #2\n21 reinforcements", Text("CurrentTurnLabel"));
        // Tapping the 5-unit land[2] offers a fort; No and Escape both close the menu without
        // building.
        Play.Tap(land[2]);
        Assert.Equal("Build a fort\non this cell?", Text("Message"));
        Play.Run("click No");
        Assert.Null(GameObject.Find("GenericMenu"));
        Play.Tap(land[2]);
        Play.Run("key Escape");
        Assert.Null(GameObject.Find("GenericMenu"));
        // The fort takes the count from 21 to 11, so it costs 10 reinforcements here.
        Play.Tap(land[1]);
        Play.Run("click Yes");
        Assert.True(land[1].IsFort);
        Assert.False(land[2].IsFort);
        Assert.Equal("round #2\n11 reinforcements", Text("CurrentTurnLabel"));
        Assert.False(land[1].targetTypeLabel.gameObject.activeSelf);
        // A tap on the 1-unit land[3] places one reinforcement, giving 2 units with 10 left.
        Play.Tap(land[3]);
        Assert.Equal(2, land[3].Units);
        Assert.Equal("round #2\n10 reinforcements", Text("CurrentTurnLabel"));
    }

    // An enemy cell and an own cell are placed beside the castle: occupy, then attack, then transfer in a chain.
    [Fact]
    public void PlayerMoves()
    {
        Start(0, 0, 0);
        var castle = Army.PLAYER.Castle;
        Cell empty = castle.GetNeighbor(HexDirection.E), enemy = castle.GetNeighbor(HexDirection.SE),
            own = castle.GetNeighbor(HexDirection.SW);
        Give(enemy, Army.ENEMY, 1);
        Give(own, Army.PLAYER, 1);
        Play.Tap(castle);
        Play.Tap(castle);
        // Target types follow ownership: the free cell is occupy, the enemy cell is attack with
        // 79% shown, and the own cell is transfer.
        Assert.Equal(new[] { TargetType.OCCUPY, TargetType.ATTACK, TargetType.TRANSFER }, new[] { empty, enemy, own }.Select(c => c.TargetType));
        Assert.True(enemy.attackScoreText.gameObject.activeSelf);
        Assert.Equal("79%", enemy.attackScoreText.text.text);
        // All but one unit move: the castle's 5 become 1 and the new cell gets 4.
        Play.Tap(empty);
        Assert.Equal(new[] { 1, 4 }, new[] { castle.Units, empty.Units });
        Assert.Equal(Army.PLAYER, empty.OccupyingArmy);
        // Seed 1 makes the attack win: the 4-unit cell keeps 1 and the taken cell holds 3. The
        // transfer from it then leaves 1 there and lifts the own cell from 1 to 3.
        UnityEngine.Random.InitState(1);
        Play.Tap(enemy);
        Assert.Equal(Army.PLAYER, enemy.OccupyingArmy);
        Assert.Equal(new[] { 1, 3 }, new[] { empty.Units, enemy.Units });
        Play.Tap(own);
        Assert.Equal(new[] { 1, 3 }, new[] { enemy.Units, own.Units });
    }

    // A 5-unit player cell is placed beside B's castle, and a B outpost farther off.
    [Fact]
    public void ConquestWipesArmy()
    {
        Start(0, 0, 1);
        var cells = BattleField.Instance.cellsArray;
        var castle = Army.ENEMY.Castle;
        // The outpost is 3 steps from B's castle and is never attacked, so its emptying comes from
        // B's defeat.
        var outpost = cells.First(c => Plain(c) && c.distancesToCastles[Army.ENEMY] == 3);
        Give(outpost, Army.ENEMY, 3);
        var source = castle.Neighbors.First(Plain);
        Give(source, Army.PLAYER, 5);
        Play.Tap(source);
        UnityEngine.Random.InitState(4);
        Play.Tap(castle);
        // Taking the castle with seed 4 defeats B outright. Its castle and plain neighbours turn
        // to the player, while the other enemy fights on with no game-over menu.
        Assert.True(Army.ENEMY.IsDefeated);
        Assert.DoesNotContain(cells, c => c.OccupyingArmy == Army.ENEMY);
        Assert.Equal(0, outpost.Units);
        Assert.All(castle.Neighbors.Where(Plain).Append(castle), c => Assert.Equal(Army.PLAYER, c.OccupyingArmy));
        Assert.False(Army.ENEMY2.IsDefeated || GameObject.Find("GameOverMenu"));
    }

    [Fact]
    public void EnemyTurns()
    {
        Start(0, 0, 1);
        // Each AISpeed click adds 1 modulo 3, so for example 2 goes back to 0.
        for (int i = 0; i < 3; i++)
        {
            var speed = GameValues.Instance.AISpeed;
            Play.Run("click AISpeed");
            Assert.Equal((int)(speed + 1) % 3, (int)GameValues.Instance.AISpeed);
        }
        Play.Run("click FollowAction");
        Assert.False(InputControls.Instance.FOLLOW_ACTION);
        Play.Run("click FollowAction");
        Assert.True(InputControls.Instance.FOLLOW_ACTION);
        UnityEngine.Random.InitState(1);
        Play.Run("click NextTurnButton", "wait 10");
        // After one seeded round each enemy holds more than its castle, with 5 units in all.
        Assert.All(Army.Enemies, a => Assert.True(a.totalCells > 1 && a.totalUnits == 5));
        // B's cells are all filled to 5, so it has reinforcements and nowhere to place them.
        foreach (var cell in BattleField.Instance.cellsArray.Where(c => c.OccupyingArmy == Army.ENEMY))
        {
            // The total rises by each cell's gain, for example 4 for a 1-unit cell, so it still
            // matches the cells.
            Army.ENEMY.totalUnits += 5 - cell.Units;
            cell.Units = 5;
        }
        int full = Army.ENEMY.totalUnits;
        Play.Run("click NextTurnButton", "click NextTurnButton", "wait 10");
        // B may lose units but cannot gain any, while the other enemy grows past 5.
        Assert.True(Army.ENEMY.totalUnits <= full && Army.ENEMY2.totalUnits > 5);
        Assert.StartsWith("round #3\n", Text("CurrentTurnLabel"));
        Play.Battle(2, 0, 0);
        Assert.Null(GameObject.Find("FollowAction"));
    }

    // A 5-unit B cell far from B's castle, ringed by 1-unit B cells: its units move towards A's castle.
    [Fact]
    public void EnemyTransfersHeadForTheNextEnemyCastle()
    {
        Start(0, 0, 0);
        var cells = BattleField.Instance.cellsArray;
        Func<Cell, int> path = c => GraphEngine.ShortestPath(c, Army.PLAYER.Castle, cells);
        // The source has six free plain neighbours more than 4 steps from B's castle, and its
        // first neighbour is not the closest to A. A move to the first neighbour in order
        // therefore fails the test.
        var source = cells.First(c => c.Neighbors.Count() == 6
            && c.Neighbors.Append(c).All(n => Plain(n) && n.OccupyingArmy == Army.NONE && n.distancesToCastles[Army.ENEMY] > 4)
            && path(c.Neighbors.First()) > c.Neighbors.Min(path));
        // OrderBy is stable, so ties go to the first neighbour in Neighbors order.
        var nearest = source.Neighbors.OrderBy(path).First();
        foreach (var n in source.Neighbors)
            Give(n, Army.ENEMY, 1);
        Give(source, Army.ENEMY, 5);
        Play.Run("click NextTurnButton", "wait 10");
        // All but one unit go to the neighbour nearest A: the source drops from 5 to 1 and that
        // neighbour rises from 1 to 5.
        Assert.Equal((1, 5), (source.Units, nearest.Units));
    }

    [Fact]
    public void EndOfGame()
    {
        Play.Battle(0, 0, 0, 1, true);
        PlayerPrefs.SetInt("SE", 7);
        Play.Run("key z");
        // A defeat shows the stored best of 7 and leaves it alone.
        Assert.Equal(new[] { "defeat!", "1", "best so far: 7" }, new[] { Text("Title"), Text("Rounds"), Text("PreviousScore") });
        Assert.Equal(7, PlayerPrefs.GetInt("SE"));
        Play.Battle(0, 0, 0, 1, true);
        PlayerPrefs.SetInt("SE", 7);
        Play.Run("key x");
        // Winning in 1 round beats 7, so fewer rounds count as better: NewHighscore shows and 1 is
        // stored.
        Assert.Equal(new[] { "victory!", "1" }, new[] { Text("Title"), Text("Rounds") });
        Assert.NotNull(GameObject.Find("NewHighscore"));
        Assert.Equal(1, PlayerPrefs.GetInt("SE"));
    }

    [Fact]
    public void ArmyTiles()
    {
        Play.Battle(0, 0, 1, 1, true);
        Func<string> tiles = () => string.Join("|", UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "Army").Select(t => t.text));
        Assert.Equal("[A]\n5 - 1\n6|[B]\n5 - 1|[C]\n5 - 1", tiles());
        // Key c marks B's tile with X, while C's tile is unchanged.
        Play.Run("key c");
        Assert.EndsWith("|[B]\nX|[C]\n5 - 1", tiles());
        // A won castle battle, then a new game: its score starts again from its own army and land.
        Score.Instance.BattleWon(3, true);
        // Escape, then RestartButton, starts a new game in which A's tile reads as at the start
        // despite the recorded win.
        Play.Run("key Escape", "click RestartButton");
        Assert.StartsWith("[A]\n5 - 1\n6|", tiles());
    }

    [Fact]
    public void Camera()
    {
        Start(0, 1, 0);
        var camera = UnityEngine.Camera.main;
        var t = camera.transform;
        Assert.Equal(Army.PLAYER.Castle.transform.position + t.forward, t.position);
        float x = t.position.x;
        Play.Run("drag 100 0");
        Assert.True(t.position.x < x);
        // Scroll 0.5 gives size 30; scroll 9 stops at 20 and scroll -9 stops at 40.
        Play.Run("scroll 0.5");
        Assert.Equal(30f, camera.orthographicSize);
        Play.Run("scroll 9");
        Assert.Equal(20f, camera.orthographicSize);
        Play.Run("scroll -9", "axis Horizontal 1 8");
        Assert.Equal(40f, camera.orthographicSize);
        // On the size-1 map, which is 15 cells a side, holding Horizontal at 1 for 8 seconds stops
        // at 15 * innerRadius * 2 on x and 15 * outerRadius * 1.5 on z. Holding it at -1 brings
        // both back to 0.
        Assert.Equal(new Vector3(15 * HexMetrics.innerRadius * 2, t.position.y, 15 * HexMetrics.outerRadius * 1.5f), t.position);
        Play.Run("axis Horizontal -1 8");
        Assert.Equal(new Vector3(0, t.position.y, 0), t.position);
        var forward = t.forward;
        Play.Run("click RotateRightButton");
        Assert.NotEqual(forward, t.forward);
    }

    [Fact]
    public void CellLooks()
    {
        Start(0, 0, 0);
        var cell = Army.PLAYER.Castle.GetNeighbor(HexDirection.E);
        Assert.True(Part(cell, "TargetLabel").activeSelf);
        Assert.False(Part(cell, "Land").activeSelf || Part(cell, "Army").activeSelf);
        Play.Tap(cell);
        Assert.False(Part(cell, "TargetLabel").activeSelf);
        // Occupying leaves 4 units, so the count reads 4 and 4 of the first five tents are shown.
        Assert.Equal("4", Part(cell, "Army/Banner/Count").GetComponent<Text>().text);
        var tents = Part(cell, "Army/Tents").transform;
        Assert.Equal(4, Enumerable.Range(0, 5).Count(i => tents.GetChild(i).gameObject.activeSelf));
        Assert.True(Part(cell, "Land").activeSelf);
        // The Land tint's blue is 0.8 times the player's blue, compared to 4 decimal places.
        var tint = Part(cell, "Land").GetComponent<Renderer>().material.GetColor("_Color");
        Assert.Equal(Army.PLAYER.Color.b * 0.8f, tint.b, 4);
        // The next round's 1 reinforcement, placed by a tap, gives a count of 5 and +1 in
        // NewUnits.
        Play.Run("click NextTurnButton", "wait 10");
        Play.Tap(cell);
        Assert.Equal("5", Part(cell, "Army/Banner/Count").GetComponent<Text>().text);
        Assert.Equal("+1", Part(cell, "Army/NewUnits").GetComponent<Text>().text);
    }

    [Fact]
    public void DecorationsRiseTurnFaceTheCameraAndFadeIn()
    {
        Play.MainMenu();
        Play.Run("click NewGameButton");
        while (BattleField.Instance == null || BattleField.Instance.cellsArray == null)
            Play.Run("wait 0");
        var cells = BattleField.Instance.cellsArray;
        // Some cell's first child starts below it; a second after the dismiss all are at zero
        // height, so they rise.
        Assert.Contains(cells, c => c.transform.GetChild(0).localPosition.y < 0);
        var music = GameObject.Find("Music").GetComponent<AudioSource>();
        float volume = music.volume;
        Play.Run("click DismissButton", "wait 1");
        Assert.All(cells, c => Assert.Equal(Vector3.zero, c.transform.GetChild(0).localPosition));
        var nature = cells.Where(c => Plain(c) && !c.IsCastle).Select(c => Part(c, "Nature").transform).ToList();
        // Nature differs between cells, both in how many of its first four pieces show and in
        // which way the first one faces.
        Assert.True(nature.Select(t => Enumerable.Range(0, 4).Count(i => t.GetChild(i).gameObject.activeSelf)).Distinct().Count() > 1);
        Assert.True(nature.Select(t => t.GetChild(0).forward.x).Distinct().Count() > 1);
        var label = Army.PLAYER.Castle.transform.Find("Plain/Castle/Banner/Count");
        Assert.True(label.forward == UnityEngine.Camera.main.transform.forward);
        // The music grew louder yet stays under 0.1, so it is still fading in. With the Escape
        // menu open a second changes nothing, and after Resume the volume grows again.
        Assert.True(volume < music.volume && music.volume < 0.1f);
        Play.Run("key Escape");
        volume = music.volume;
        Play.Run("wait 1");
        Assert.Equal(volume, music.volume);
        Play.Run("click ResumeButton", "wait 1");
        Assert.True(music.volume > volume);
    }
}
