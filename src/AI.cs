/*
 * Drives one computer-controlled army through its turn as a Unity coroutine. StartTurn refreshes
 * allCells with the army's own cells, spends reinforcements from round 2 on, then runs move,
 * yielding WaitForSeconds after each action so actions animate one at a time. Both phases score a
 * cell's neighbours by the target type GameLogic gives them, weighting attacks by aggressiveness
 * and occupation by expansionism, and divide by one plus the distance to this army's castle.
 * willMakeDumbMove can replace the best choice with a random one. generateEnemyGraph fills
 * enemyGraph; until it runs, getNextClosestEnemy returns null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class AI {
	protected Army army;
	protected Cell castle;
	protected GameLogic gameLogic;
	protected BattleField battleField;
	protected List<Cell> bfs;
	protected List<Cell> allCells;
	/// <summary>
	/// Each enemy paired with the shortest-path distance from this army's castle to theirs, in the
	/// order ToSortedList(false) returns; getNextClosestEnemy reads it front to back.
	/// </summary>
	protected List<KeyValuePair<Army, float>> enemyGraph;

	private GameConstants.DifficultyLevel level;
	private float aggressiveness;
	private float expansionism;

	public AI(Army army, GameConstants.DifficultyLevel level) {
		this.army = army;
		this.castle = army.Castle;

		this.gameLogic = GameLogic.Instance;
		this.battleField = BattleField.Instance;
		this.level = level;

		// Aggressiveness is drawn between 0.2 and 0.8 and expansionism is its complement, so the
		// two always sum to 1; e.g. 0.7 aggressive gives 0.3 expansionist. reinforce only builds
		// forts above 0.6.
		aggressiveness = UnityEngine.Random.Range(0.2f, 0.8f);
		expansionism = 1f - aggressiveness;
		enemyGraph = new List<KeyValuePair<Army, float>>();
		Debug.Log("New " + level + " AI created with expansionism at " + expansionism + " and aggressiviness at " + aggressiveness + " and dumbness " + GameValues.Instance.AIDumbness);
	}

	public IEnumerator StartTurn() {
		Debug.Log("====ROUND " + gameLogic.CurrentRound + " ========\n" + army.Name + " move");
		// allCells must be refreshed before reinforce and move, which both read it; in round 1 no
		// reinforcements are placed.
		refreshWorld();
		if (gameLogic.CurrentRound > 1) {
			int reinforcements = GameLogic.GetReinforcements(army);
			clearAiGizmosValues();
			yield return reinforce(reinforcements);
		}

		clearAiGizmosValues();
		yield return move();

		yield return new WaitForSeconds(GameValues.Instance.AIAnimationDelay);
	}

    private void clearAiGizmosValues() {
		// AIScore is only a debug value, so it is reset in the editor alone.
		if (Application.isEditor) {
			foreach (Cell cell in battleField.Cells) {
				cell.AIScore = 0;
			}
		}
	}

    public void generateEnemyGraph(Cell[] cells) {
        var sortedEnemyGraph = new SortedMap<Army>();
		foreach (var enemy in Army.Values) {
			if (army != enemy) {
				sortedEnemyGraph.Add(enemy, GraphEngine.ShortestPath(army.Castle, enemy.Castle, cells));
			}
        }
        enemyGraph= sortedEnemyGraph.ToSortedList(false);

		string message = army.Name + ": my sorted enemy list is ";
		for (int i = 0; i < enemyGraph.Count; i++) {
			message += "[" + enemyGraph[i].Key.Name + ": " + enemyGraph[i].Value  + "]";
		}
		Debug.Log(message);
	}

	protected void refreshWorld() {
		// allCells is a snapshot taken here, so cells gained later in the turn are not in it; move
		// therefore appends its chosen targets to its own list.
		allCells = GraphEngine.GetAllCells(army, battleField.cellsArray);
	}

	protected Army getNextClosestEnemy() {
		// Returns the first undefeated enemy in enemyGraph order, or null when every enemy is
		// defeated or the graph is empty.
		foreach (var enemyDistance in enemyGraph) {
			if (!enemyDistance.Key.IsDefeated) {
				return enemyDistance.Key;
			}
		}
		return null;
	}

	protected Cell getNextClosestEnemyCastle() {
		var enemy = getNextClosestEnemy();
		if (enemy != null) return enemy.Castle;
		return null;
	}

	/// <summary>
	/// Spends units one at a time. Each pass rescores every remaining cell, sorts, and reinforces
	/// the first one (or a random one on a dumb move), so scores reflect the units just added.
	/// Cells already at 5 units leave the map and become fort candidates for that pass. The loop
	/// ends when units run out or no cells remain.
	/// </summary>
	protected IEnumerator reinforce(int units) {
		var reinforcableCells = new SortedMap<Cell>();

        foreach (var cell in allCells) {
			reinforcableCells.Add(cell, 0);
		}

		while (units > 0 && reinforcableCells.Count > 0) {
			List<Cell> cells = new List<Cell>(reinforcableCells.Keys);
			List<Cell> fortCandidateCells = new List<Cell>();
			foreach (Cell cell in cells) {
				if (cell.Units == 5) {
					reinforcableCells.Remove(cell);
					fortCandidateCells.Add(cell);
					Debug.Log("New fort candidate found! Total: " + fortCandidateCells.Count);
					continue;
				}

				float score = 0;
				// Closer cells weigh more: distance 0 keeps the full score, distance 3 multiplies
				// it by 1 / (1 + 3) = 0.25.
				float cellDistanceScorePenalty = 1.0f / (1.0f + cell.distancesToCastles[army]);

				foreach (var neighbor in cell.Neighbors) {
					var desiredAction = GameLogic.getTargetType(cell, neighbor);
					switch (desiredAction) {
					case TargetType.ATTACK:
						if (cell == castle) {
							score += 10; // start building a fort
						} else {
							if (neighbor.IsCastle && neighbor.OccupyingArmy != army) {
								score += aggressiveness * 3;
							}

							// Attack weight grows with the neighbour's unit lead, at least 1; e.g.
							// neighbour 4 vs cell 2 with aggressiveness 0.5 adds 0.5 × 2 = 1.0.
							int unitsToAdd = Math.Max(1, neighbor.Units - cell.Units);
							score += aggressiveness * unitsToAdd;
						}
						break;
					case TargetType.OCCUPY:
						if (cell.IsCastle) {
							score += 10;// a castle always has high priority on expansion
						} else {
							var surroundedArea = GraphEngine.BFS(neighbor);
							// If this cell already holds at least as many units as the area
							// reached from the neighbour, the running score is set to zero,
							// dropping what earlier neighbours added.
							if (cell.Units >= surroundedArea.Count) {
								score = 0;
								Debug.Log("Enough units to fill area " + surroundedArea.Count);
							} else {
								score += expansionism;
							}
						}
						break;
					}
				}

				score *= cellDistanceScorePenalty;
				reinforcableCells.Update(cell, score);

				// only works in editor
				if (Application.isEditor) {
					cell.AIScore = score;
				}
			}

			reinforcableCells.Sort(true);
			// The fort goes on the first candidate found in this pass.
			if (fortCandidateCells.Count > 0 && units > 20 && aggressiveness > 0.6f) {
				GameLogic.MakeFort(fortCandidateCells[0]);
			} else if (reinforcableCells.Count > 0) {
				Cell cellToReinforce;
				if (willMakeDumbMove()) {
					cellToReinforce = reinforcableCells.getRandomPair().Key;
				} else {
					cellToReinforce = reinforcableCells.getFirst().Key;
				}

				if (cellToReinforce.Units < 5) {
					if (InputControls.Instance.FOLLOW_ACTION) InputControls.Instance.CenterCameraOn(cellToReinforce, true);

					GameLogic.Reinforce(cellToReinforce);
					units--;
					yield return new WaitForSeconds(GameValues.Instance.AIAnimationDelay);
				} else {
					reinforcableCells.Remove(cellToReinforce);
					Debug.LogWarning("Cell removed! Shouldn't be here though?!? " + reinforcableCells.Count);
				}
			}
		}
	}

	/// <summary>
	/// Repeatedly acts with the cell holding the most units. Cells without ready units or no longer
	/// owned by this army are dropped when they reach the front. If no neighbour scores, a cell
	/// with no attack targets transfers toward the nearest enemy castle, otherwise it is dropped.
	/// </summary>
	protected IEnumerator move() {
		List<Cell> actionableCells = new List<Cell>();
		foreach (var cell in allCells) {
			if (cell.hasUnitsReady()) {
				actionableCells.Add(cell);
			}
		}

		while (actionableCells.Count > 0) {
			actionableCells.Sort((x, y) => {
				return y.Units - x.Units;
			});
			var cell = actionableCells[0];
			if (!cell.hasUnitsReady() || cell.OccupyingArmy != army) {
				actionableCells.Remove(cell);
			} else {
				var actionableNeighbors = new SortedMap<Cell>();
				foreach (var neighbor in cell.Neighbors) {
					float score = 0;
					var desiredAction = GameLogic.getTargetType(cell, neighbor);

					// ====== 51 chances vs 49 on castle attack, double the aggressiveness
					// if overwhelming attack available...
					switch (desiredAction) {
					case TargetType.ATTACK:
						float successRate = GameLogic.GetAttackSuccessRate(cell, neighbor);

						if (neighbor.IsCastle) {
							int units = neighbor.Units;
							int surroundingArmiesSize = GameLogic.getSurroundingArmySize(neighbor, army);

							// Lower difficulties count the defending castle as weaker: a 5-unit
							// castle counts as 3 on EASY, so 4 surrounding units double the
							// success rate.
							switch (level) {
							case GameConstants.DifficultyLevel.EASY:
                                    units -= 2;
                                    break;
							case GameConstants.DifficultyLevel.NORMAL:
                                    units -= 1;
                                    break;
							case GameConstants.DifficultyLevel.HARD:
                                    break;
                            }
                            if (surroundingArmiesSize > units) {
                                successRate *= 2;
                            }
						} else if (cell == army.Castle) {
							var otherArmy = neighbor.OccupyingArmy;
							var surroundingArmiesSize = GameLogic.getSurroundingArmySize(cell, otherArmy);

							if (surroundingArmiesSize > cell.Units) {
								continue; // the endangered castle keeps its units: no candidate
                            }

						}

						// An attack becomes a candidate when aggressiveness covers the chance of
						// losing: aggressiveness 0.5 accepts a success rate of 0.6 (loss 0.4) but
						// not 0.4 (loss 0.6), unless a dumb move overrides.
						if (aggressiveness >= (1f - successRate) || willMakeDumbMove()) {
							score = successRate;
						}


						break;
					case TargetType.OCCUPY:
						score = expansionism;
						break;
					}

					// Zero scores are skipped, so rejected attacks never enter the map.
					if (score != 0) {
						score = score * (1.0f / (1.0f + neighbor.distancesToCastles[army]));
						neighbor.AIScore = score;
						actionableNeighbors.Add(neighbor, score);
					}
				}

				if (actionableNeighbors.Count > 0) {
					actionableNeighbors.Sort(true);
					// A dumb move picks a weighted random target instead of the first after
					// sorting.
					var chosenTarget = (willMakeDumbMove()) ? actionableNeighbors.getRandomWeightedPair().Key : actionableNeighbors.getFirst().Key;

					yield return takeActionOnNeighbor(cell, chosenTarget, GameLogic.getTargetType(cell, chosenTarget));

					// The target joins the list; later passes drop it if it has no units ready or
					// is no longer this army's.
					actionableCells.Add(chosenTarget);
				} else {
					if (cell.ListNeighbors(TargetType.ATTACK).Count() == 0) {
						var sortedTransferable = new SortedMap<Cell>();
						var transferrableNeighbors = cell.ListNeighbors(TargetType.TRANSFER);
						foreach (var neighbor in transferrableNeighbors) {
							// Transfer targets are ranked by shortest path to the next enemy
							// castle, and the first after Sort(false) is used.
							sortedTransferable.Add(neighbor, GraphEngine.ShortestPath(neighbor, getNextClosestEnemyCastle(), battleField.cellsArray));
						}

						if (sortedTransferable.Count > 0) {
							sortedTransferable.Sort(false);
							yield return takeActionOnNeighbor(cell, sortedTransferable.First.Key, TargetType.TRANSFER);
						} else {
							actionableCells.Remove(cell);
						}
                    } else {
						actionableCells.Remove(cell); // the chances of winning are too low ...
                    }
				}
			}
		}
	}

	private bool willMakeDumbMove() {
		// AIDumbness is compared with a uniform random value, so 0.1 makes roughly one in ten
		// decisions random.
		bool dumbMove = UnityEngine.Random.value < GameValues.Instance.AIDumbness;
		if (dumbMove) {
			Debug.Log("Ops! dumb move (facepalm)");
		}
		return dumbMove;
	}

	/// <summary>
	/// Attacks the first entry of the map when aggressiveness covers its chance of losing (1 minus
	/// the stored success rate), or on a dumb move.
	/// </summary>
	IEnumerator performAttack(SortedMap<Cell> attackableCells, Cell cell) {
		if (attackableCells.Count > 0 && cell.hasUnitsReady()) {
			var targetCell = attackableCells.First;
			string message = "I am " + aggressiveness + "% aggressive and i have  " + (1f - targetCell.Value) + " chances of losing => ";
			if (aggressiveness >= (1f - targetCell.Value)) {
				message += "ATTACK!";
				yield return takeActionOnNeighbor(cell, targetCell.Key, TargetType.ATTACK);
			} else {
				if (willMakeDumbMove()) {
					message += "DUMB ATTACK!";
					yield return takeActionOnNeighbor(cell, targetCell.Key, TargetType.ATTACK);
				} else {
					message += "WAIT!";
				}
				Debug.Log(message);
			}
		}
	}

	/// <summary>
	/// Acts on a random neighbour of the given target type, only when the cell has units ready and
	/// such a neighbour exists.
	/// </summary>
	IEnumerator takeActionOnRandomNeighbor(Cell cell, TargetType targetType) {
		if (cell.hasUnitsReady()) {
			var neighbor = cell.RandomNeighbor(targetType);
			if (neighbor != null) {
				yield return takeActionOnNeighbor(cell, neighbor, targetType);
			}
		}
	}

	/// <summary>
	/// AI actions in move go through here, so the camera follows them when FOLLOW_ACTION is set and
	/// a pause follows each.
	/// </summary>
	IEnumerator takeActionOnNeighbor(Cell cell, Cell neighbor, TargetType targetType) {
		if (InputControls.Instance.FOLLOW_ACTION) InputControls.Instance.CenterCameraOn(neighbor, true);

		cell.TakeAction(neighbor, targetType);
		yield return new WaitForSeconds(GameValues.Instance.AIAnimationDelay + 0.1f); // some delay to see the animation
	}
}
