// Rules the jobs rest on: combat, moves, reinforcements, targets, end of game, paths, scores.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the game rules directly against GameLogic, GraphEngine, SortedMap, HexCoordinates and
/// Score rather than through the menus. Most tests build a seeded battle with Play.Battle, so the
/// map's terrain and castles repeat on every run. Own then changes single cells by hand to set up
/// each case. Random is seeded again just before each roll or draw, so attack results and draw
/// counts are the same on every run. Play.MainMenu serves tests that need only the singletons, not
/// a map.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Gives the cell to the army with the given units and adds one cell and those units to that
    /// army's totals. The rule code that reads the totals then sees the cells set up by the test.
    /// </summary>
    static Cell Own(int x, int z, Army army, int units)
    {
        Cell cell = Play.Cell(x, z);
        cell.OccupyingArmy = army;
        army.totalCells++;
        army.totalUnits += units;
        cell.Units = units;
        return cell;
    }

    /// <summary>
    /// Returns only the chance from ComputeAttackValues. All six arguments are passed straight
    /// through, with pa and pd placed after the out parameters.
    /// </summary>
    static float Chance(int s, int t, bool castle = false, bool fort = false, bool pa = false, bool pd = false)
    {
        int a, d;
        float chance;
        GameLogic.ComputeAttackValues(s, t, castle, fort, out a, out d, out chance, pa, pd);
        return chance;
    }

    /// <summary>
    /// Joins the keys in order, so an ordering can be compared as one string such as "bac".
    /// </summary>
    static string Keys(IEnumerable<KeyValuePair<string, float>> pairs)
    {
        return string.Concat(pairs.Select(p => p.Key));
    }

    [Fact]
    public void AttackChanceCountsCastleOrFortDefenceOnceAndRollsNeverBothZero()
    {
        Play.MainMenu();
        // A castle or a fort each lowers the chance from 0.5 to 0.4, and both together still give
        // 0.4, so the defence bonus counts once.
        Assert.Equal(0.5f, Chance(3, 2));
        Assert.Equal(0.4f, Chance(3, 2, castle: true));
        Assert.Equal(0.4f, Chance(3, 2, fort: true));
        Assert.Equal(0.4f, Chance(3, 2, castle: true, fort: true));
        // From seed 1, counts 1 and 0 roll (1, 0) fifty times in a row, so the pair never comes
        // out as both zero.
        UnityEngine.Random.InitState(1);
        for (int i = 0; i < 50; i++)
        {
            int a, d;
            float chance;
            GameLogic.ComputeAttackValues(1, 0, false, false, out a, out d, out chance);
            Assert.Equal((1, 0), (a, d));
        }
    }

    [Fact]
    public void PlayerBonusesFollowDifficulty()
    {
        Play.MainMenu();
        // Difficulty is a field of the shared GameValues instance, so it is saved here and written
        // back at the end.
        var level = GameValues.Instance.difficulty;
        GameValues.Instance.difficulty = GameConstants.DifficultyLevel.EASY;
        // On EASY, pa raises the chance to 0.6 and pd lowers it to 7/16. On HARD, pa gives 1/3 and
        // pd leaves it at 0.5.
        Assert.Equal(0.6f, Chance(3, 2, pa: true));
        Assert.Equal(7f / 16, Chance(3, 2, pd: true));
        GameValues.Instance.difficulty = GameConstants.DifficultyLevel.HARD;
        Assert.Equal(1f / 3, Chance(3, 2, pa: true), 5);
        Assert.Equal(0.5f, Chance(3, 2, pd: true));
        GameValues.Instance.difficulty = level;
    }

    [Fact]
    public void FailedAttackCostsBothSidesAndATieLeavesTheDefenderOne()
    {
        // Battle(1, 0, 0, 3) means normal level, small map, one enemy and seed 3.
        Play.Battle(1, 0, 0, 3);
        Cell source = Own(5, 1, Army.PLAYER, 5), target = Own(5, 2, Army.ENEMY, 5);
        int enemyUnits = Army.ENEMY.totalUnits;
        UnityEngine.Random.InitState(8);
        // Under seed 8 a 5-on-5 attack fails, leaving 1 attacker and 2 defenders. The enemy total
        // drops by the 3 units lost.
        Assert.False(GameLogic.Attack(source, target));
        Assert.Equal((1, "B", 2, enemyUnits - 3), (source.Units, target.OccupyingArmy.Name, target.Units, Army.ENEMY.totalUnits));
        source.Units = 3;
        target.Units = 2;
        // Under seed 11, 3 against 2 leaves each side one unit, and the defender keeps the cell.
        UnityEngine.Random.InitState(11);
        Assert.False(GameLogic.Attack(source, target));
        Assert.Equal((1, "B", 1), (source.Units, target.OccupyingArmy.Name, target.Units));
    }

    [Fact]
    public void ConquestTakesTheCellAndMovesTheSurvivorsIn()
    {
        Play.Battle(1, 0, 0, 3);
        Cell source = Own(5, 1, Army.PLAYER, 5), target = Own(5, 2, Army.ENEMY, 3);
        UnityEngine.Random.InitState(6);
        // The winner leaves one unit behind and moves the other 4 in. The enemy loses the cell and
        // its units, and the player gains both.
        Assert.True(GameLogic.Attack(source, target));
        Assert.Equal((1, "A", 4), (source.Units, target.OccupyingArmy.Name, target.Units));
        Assert.Equal((1, 5, 3, 10), (Army.ENEMY.totalCells, Army.ENEMY.totalUnits, Army.PLAYER.totalCells, Army.PLAYER.totalUnits));
    }

    [Fact]
    public void TakingACastleDestroysItsArmy()
    {
        Play.Battle(1, 0, 0, 3);
        Cell castle = Army.ENEMY.Castle, far = Own(0, 9, Army.ENEMY, 2);
        // The castle is left with one unit. The far enemy cell shows that taking the castle
        // removes the whole army, not only the castle.
        castle.Units = 1;
        Cell source = Own(5, 5, Army.PLAYER, 5);
        UnityEngine.Random.InitState(6);
        Assert.True(GameLogic.Attack(source, castle));
        Cell near = Play.Cell(4, 6);
        Assert.Equal(("A", 4, "NONE"), (castle.OccupyingArmy.Name, castle.Units, far.OccupyingArmy.Name));
        Assert.Equal(("A", 1), (near.OccupyingArmy.Name, near.Units));
        // The enemy's counters fall to zero, and since it was the only enemy the game ends as a
        // win.
        Assert.Equal((0, 0), (Army.ENEMY.totalCells, Army.ENEMY.totalUnits));
        Assert.True(GameLogic.Instance.GameEnded && GameLogic.Instance.GameWon);
    }

    [Fact]
    public void MovesKeepOneBehindAndCapTheTargetAtFive()
    {
        Play.Battle(1, 0, 0, 3);
        Cell a = Own(4, 1, Army.PLAYER, 4), b = Own(5, 1, Army.PLAYER, 3), c = Own(4, 0, Army.PLAYER, 1);
        // a has 4 and b has 3. Two units move so b reaches the cap of 5, then one more goes to c.
        // The third call fails because a must keep one unit.
        Assert.True(GameLogic.transferUnitsFrom(a, b));
        Assert.True(GameLogic.transferUnitsFrom(a, c));
        Assert.False(GameLogic.transferUnitsFrom(a, c));
        Assert.Equal((1, 5, 2), (a.Units, b.Units, c.Units));
        Cell castle = Army.PLAYER.Castle, empty = Play.Cell(6, 1);
        // The castle's 5 units send 4 into the empty cell, so a second occupy fails with one left.
        // The player now holds five cells: the castle, a, b, c and the new cell.
        Assert.True(GameLogic.Occupy(castle, empty));
        Assert.False(GameLogic.Occupy(castle, Play.Cell(5, 2)));
        Assert.Equal((1, "A", 4, 5), (castle.Units, empty.OccupyingArmy.Name, empty.Units, Army.PLAYER.totalCells));
    }

    [Fact]
    public void ReinforcementsCountConnectedOwnLand()
    {
        Play.Battle(1, 0, 0, 3);
        // At the start only the castle is held, which gives one reinforcement.
        Assert.Equal(1, GameLogic.GetReinforcements(Army.PLAYER));
        foreach (var (x, z) in new[] { (4, 0), (5, 1), (6, 1), (5, 2), (6, 2), (4, 2), (9, 9) })
        {
            Own(x, z, Army.PLAYER, 1);
        }
        Own(4, 1, Army.ENEMY, 1);
        // (9, 9) lies apart from the other owned cells, so the search from the castle finds seven
        // cells (the castle and six of the seven added), and reinforcements rise to 2.
        Assert.Equal(7, GraphEngine.BFS(Army.PLAYER.Castle).Count);
        Assert.DoesNotContain(Play.Cell(9, 9), GraphEngine.BFS(Army.PLAYER.Castle));
        Assert.Equal(2, GameLogic.GetReinforcements(Army.PLAYER));
    }

    [Fact]
    public void TargetTypeFollowsOwnerTerrainAndNeighbourhood()
    {
        Play.Battle(1, 0, 0, 3);
        Cell source = Own(5, 1, Army.PLAYER, 3);
        Own(4, 1, Army.PLAYER, 2);
        Own(5, 2, Army.ENEMY, 1);
        // An own neighbour gives a transfer, a free neighbour an occupy and an enemy neighbour an
        // attack. The own castle, (6, 0) and (5, 3) give NONE.
        Assert.Equal(TargetType.TRANSFER, GameLogic.getTargetType(source, Play.Cell(4, 1)));
        Assert.Equal(TargetType.OCCUPY, GameLogic.getTargetType(source, Play.Cell(6, 1)));
        Assert.Equal(TargetType.ATTACK, GameLogic.getTargetType(source, Play.Cell(5, 2)));
        Assert.Equal(TargetType.NONE, GameLogic.getTargetType(source, Army.PLAYER.Castle));
        Assert.Equal(TargetType.NONE, GameLogic.getTargetType(source, Play.Cell(6, 0)));
        Assert.Equal(TargetType.NONE, GameLogic.getTargetType(source, Play.Cell(5, 3)));
    }

    [Fact]
    public void GameEndsWhenThePlayerHoldsNoCellAndFlagsClearOtherwise()
    {
        Play.Battle(1, 0, 0, 3);
        // With the player's cell count at zero the game ends as a loss. With a count of one, both
        // flags are cleared again.
        Army.PLAYER.totalCells = 0;
        GameLogic.Instance.checkEndGame();
        Assert.True(GameLogic.Instance.GameEnded && !GameLogic.Instance.GameWon);
        Army.PLAYER.totalCells = 1;
        GameLogic.Instance.checkEndGame();
        Assert.False(GameLogic.Instance.GameEnded || GameLogic.Instance.GameWon);
    }

    [Fact]
    public void ShortestPathCountsStepsOverPlainLand()
    {
        Play.Battle(1, 0, 0, 3);
        List<Cell> path;
        Cell start = Play.Cell(5, 0), target = Play.Cell(7, 0);
        // A path from a cell to itself has length 0. The overload with the out parameter returns a
        // route that leaves out the start and ends at the target.
        Assert.Equal(0, GraphEngine.ShortestPath(start, start, BattleField.Instance.cellsArray));
        Assert.Equal(3, GraphEngine.ShortestPath(start, target, BattleField.Instance.cellsArray, out path));
        Assert.Equal(target, path.Last());
        Assert.DoesNotContain(start, path);
        // A plain corner ringed by mountain and water is out of reach.
        Play.Battle(1, 0, 0, 9);
        // An unreachable target returns int.MaxValue instead of throwing.
        Assert.Equal(int.MaxValue, GraphEngine.ShortestPath(Army.PLAYER.Castle, Play.Cell(9, 9), BattleField.Instance.cellsArray));
        // Where routes differ, the count is the fewest steps (11), not the route nearest the target (12).
        Play.Battle(1, 2, 2, 4);
        Assert.Equal(11, GraphEngine.ShortestPath(Army.PLAYER.Castle, Play.Cell(13, 18), BattleField.Instance.cellsArray));
    }

    [Fact]
    public void SortedMapOrdersUpdatesAndRemoves()
    {
        Play.MainMenu();
        var map = new SortedMap<string>();
        // The values 2, 1 and 3 sort ascending as "bac", while getFirst returns "a", the first one
        // added.
        map.Add("a", 2);
        map.Add("b", 1);
        map.Add("c", 3);
        Assert.Equal("bac", Keys(map.ToSortedList(false)));
        Assert.Equal("a", map.getFirst().Key);
        map.Sort(true);
        Assert.Equal("cab", string.Concat(map.Keys));
        // Update adds a key that is missing, as "d" shows. Sorting ascending after the removal
        // gives d (0), a (2), b (5).
        map.Update("b", 5);
        map.Update("d", 0);
        map.Remove("c");
        map.Sort(false);
        Assert.Equal("dab", string.Concat(map.Keys));
    }

    [Fact]
    public void WeightedDrawsFollowScoresAndSkipZero()
    {
        Play.MainMenu();
        var map = new SortedMap<string>();
        map.Add("z", 0);
        map.Add("a", 1);
        map.Add("b", 3);
        UnityEngine.Random.InitState(5);
        // With weights 0, 1 and 3, b should come up in three quarters of 4000 draws (3000), give
        // or take 150. The zero-weight z never comes up.
        var draws = Enumerable.Range(0, 4000).Select(i => map.getRandomWeightedPair().Key).ToList();
        Assert.InRange(draws.Count(k => k == "b"), 2850, 3150);
        Assert.DoesNotContain("z", draws);
    }

    [Fact]
    public void PositionsMapBackToTheirCells()
    {
        Play.Battle(1, 0, 0, 3);
        // Each cell's centre, and points 95% of the way to each of its corners, must map back to
        // that cell's own coordinates.
        var wrong = BattleField.Instance.cellsArray.Where(cell => HexMetrics.corners.Any(corner =>
            !HexCoordinates.FromPosition(cell.transform.localPosition + corner * 0.95f).Equals(cell.coordinates)) ||
            !HexCoordinates.FromPosition(cell.transform.localPosition).Equals(cell.coordinates));
        Assert.Empty(wrong);
    }

    [Fact]
    public void HighscoreKeepsTheLowestRound()
    {
        Play.Battle(1, 0, 0, 3);
        bool isNew;
        int previous;
        // The key for this game is SN, and passing true appends 1. A key that was never saved
        // reads int.MaxValue.
        Assert.Equal(("SN", "SN1"), (Score.getScoreKey(), Score.getScoreKey(true)));
        Assert.Equal(int.MaxValue, Score.GetHighscore("SN"));
        // Round 7 is new against no saved score, and 5 beats 7. A second 5 is not new, since only
        // a lower round replaces the record.
        foreach (var (round, expected) in new[] { (7, (true, int.MaxValue)), (5, (true, 7)), (5, (false, 5)) })
        {
            GameLogic.Instance.CurrentRound = round;
            Score.SaveHighscore(out isNew, out previous);
            Assert.Equal(expected, (isNew, previous));
        }
        // After Clear, LH reads int.MaxValue as well, so Clear removes keys beyond the current
        // one.
        PlayerPrefs.SetInt("LH", 9);
        Score.Clear();
        Assert.Equal((int.MaxValue, int.MaxValue), (Score.GetHighscore("SN"), Score.GetHighscore("LH")));
    }
}
