/*
 * Drives a dice-placement game in which every player gets the same two-dice sum each roll, chooses
 * a cell for it on a 5x5 grid, and scores twelve lines (five columns, five rows and two doubled
 * diagonals) as poker-like hands. UI callbacks change the shared model through MVC.Inst.M and push
 * the results to MVC.Inst.V. A roll ends when toggleReady finds all players ready: it locks
 * placements in, awards achievements and, after a short coroutine delay, calls nextRoll. After 25
 * rolls, nextRoll either animates clearing the boards and starts another round or, once Round is
 * 2, ranks the players and ends the game.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using BUtility;

public class Control : MonoBehaviour {

    // Use this for initialization
    void Start() {
        // The model is set up before the view draws the high-score list.
        MVC.Inst.M.initialize();
        MVC.Inst.V.renderHighScores();
    }

    // Choose how to start the game. This assumes we are in the StartScreen scene.
    public void pressedPlay() {
        Debug.Log("In pressedPlay().");
        // Pressing play with nobody seated adds a default player at position 0, so the game scene
        // starts with at least one player.
        if (MVC.Inst.M.Players.Count == 0) {
            addPlayer(0);
        }
        // Scene index 1 is the game board, and OnLevelWasLoaded(1) finishes the setup there.
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Unity calls this after a scene loads. As a coroutine it waits one frame before doing
    /// anything, and only scene 1 gets game setup.
    /// </summary>
    private IEnumerator OnLevelWasLoaded(int level) {
        yield return null;

        if (level == 1) {
            List<ModelPlayer> players = MVC.Inst.M.Players;
            // Sorting by seat Position and then numbering in that order makes PlayerId 0..Count-1
            // follow seat order. For example, seats 3 and 1 sort to [1, 3] and get PlayerId 0 and
            // 1. Holdouts stores these ids.
            players.Sort((x, y) => (x.Position - y.Position));

            for (int i = 0; i < players.Count; i++) {
                players[i].PlayerId = i;
            }

            // The board is initialized first, then nextRound advances Round and nextRoll rolls the
            // first dice.
            MVC.Inst.V.initializeGameBoard();
            nextRound();
            nextRoll();
        }
    }

    public void pressedExit() {
        Debug.Log("In pressedExit().");
        Application.Quit();
    }

    public void pressedInstructions() {
        Debug.Log("In pressedInstructions().");
    }

    public void pressedReturnToMainMenu() {
        Debug.Log("In pressedReturnToMainMenu().");

        // Dropping the MVC instance discards the current model and players before the start scene
        // loads.
        MVC.ClearInstance();

        Application.LoadLevel(0);
    }

    public void addPlayer(int pos) {
        // No check is made for an existing player at pos, so adding twice seats two players with
        // the same Position. removePlayer removes every one of them.
        var p = ScriptableObject.CreateInstance<ModelPlayer>();
        p.Position = pos;
        MVC.Inst.M.Players.Add(p);
    }

    public void removePlayer(int pos) {
        MVC.Inst.M.Players.RemoveAll(p => p.Position == pos);
    }

    public void playerHuman(int pos, bool qHuman) {
        ModelPlayer p = MVC.Inst.M.player(pos);
        p.QHuman = qHuman;
    }

    public void toggleHuman(int pos) {
        // A seat's human/AI type is frozen once the game is over.
        if (MVC.Inst.M.GameState == Model.State.GAME_OVER) return;

        ModelPlayer p = MVC.Inst.M.player(pos);
        p.QHuman = !p.QHuman;
        MVC.Inst.V.playButtonClickAudio();
        // Switching to AI readies the player at once by passing qTouchedByAI, which gets past
        // toggleReady's human-only check. Switching back to human un-readies the player so the
        // human must confirm. Outside PLAYING_ROUND, toggleReady ignores both calls, leaving
        // QReady unchanged.
        if (!p.QHuman && !p.QReady) {
            toggleReady(p.Position, qTouchedByAI: true);
        } else if (p.QHuman && p.QReady) {
            toggleReady(p.Position, qTouchedByAI: false);
        }

        MVC.Inst.V.updatePlayer(p);
    }

    public void playerPlacing(int pos, int x, int y, bool qShowPlacing) {
        ModelPlayer p = MVC.Inst.M.player(pos);
        p.PlacingX = x;
        p.PlacingY = y;
        // Moving the placement clears QReady, so every change must be confirmed again. With
        // qShowPlacing set, the current DieSum is previewed at (x, y) in the recalculated scores.
        p.QReady = false;
        p.QShowPlacing = qShowPlacing;

        calculateScores(p);
        MVC.Inst.V.updatePlayer(p);
    }

    public void toggleReady(int pos, bool qTouchedByAI = false) {
        // Ignored during animations and after game over, which also keeps a second roll from
        // starting while animateNextRoll waits.
        if (MVC.Inst.M.GameState != Model.State.PLAYING_ROUND) return;

        ModelPlayer p = MVC.Inst.M.player(pos);
        // An AI player's ready flag changes only when the caller passes qTouchedByAI.
        if (!p.QHuman && !qTouchedByAI) return;

        p.QReady = !p.QReady;
        MVC.Inst.V.playButtonClickAudio();

        calculateScores(p);
        MVC.Inst.V.updatePlayer(p);

        if (MVC.Inst.M.Players.TrueForAll(p_ => p_.QReady)) {
            // Leaving PLAYING_ROUND first blocks further toggles until animateNextRoll restores
            // it.
            MVC.Inst.M.GameState = Model.State.ANIMATE_DIE_ROLL;

            MVC.Inst.M.Players.ForEach(p_ => p_.lockDown(MVC.Inst.M.DieSum));
            MVC.Inst.M.Players.ForEach(p_ => MVC.Inst.V.requestComplete(p_));
            MVC.Inst.M.Players.ForEach(p_ => MVC.Inst.V.updatePlayer(p_));
            // Achievements are judged from Why and RoundScores as calculateScores last computed
            // them; nothing is recomputed after lockDown.
            calculateAchievements();

            StartCoroutine(animateNextRoll());
            return;
        }
    }

    private IEnumerator animateNextRoll() {
        // A short pause, after which input reopens and the next roll starts.
        yield return new WaitForSeconds(0.05f);
        MVC.Inst.M.GameState = Model.State.PLAYING_ROUND;
        nextRoll();
    }

    private void calculateAchievements() {
        Model M = MVC.Inst.M;

        // Award holdout if exactly one person failed.
        if (M.Players.Count() > 1 && !M.Holdouts[M.Round].HasValue) {
            // The holdout is considered only with more than one player and while this round has no
            // holdout yet. It goes, by PlayerId, to the only player whose current round total is a
            // recorded zero. With two zero scorers or none, nothing is set and the check repeats
            // on the next roll.
            List<ModelPlayer> zeroScorers = M.Players.FindAll(p => p.RoundScores[M.Round] == 0 && p.RoundScores[M.Round].HasValue);
            if (zeroScorers.Count == 1) {
                M.Holdouts[M.Round] = zeroScorers[0].PlayerId;
            }
        }

        // The first time exactly one player holds a hand type on any line, AwardedHandTypes is set
        // and each of that player's lines scored with it gets ScoreAchievement. The flag is
        // cleared only when nobody holds the hand any more; if other players merely match it
        // later, the flag stays set. ScoreAchievement entries are never cleared here.
        foreach (Model.HandType award in EnumUtil.GetValues<Model.HandType>()) {
            var winners = M.Players.Where(player => player.Why.Contains(award));
            if (!M.AwardedHandTypes[award] && winners.Count() == 1) {
                M.AwardedHandTypes[award] = true;

                var winner = winners.ElementAt(0);
                for (int i = 0; i < 12; i++) {
                    if (winner.Why[i] == award) {
                        winner.ScoreAchievement[i] = award;
                    }
                }

            } else if(M.AwardedHandTypes[award] && winners.Count() == 0) {
                M.AwardedHandTypes[award] = false;
            }
        }

    }

    // Recalculate the scores for this player. Do not show the scores.
    private void calculateScores(ModelPlayer player) {
        // Builds each of the 12 lines from Grid, using DieSum at (PlacingX, PlacingY) when
        // QShowPlacing is set, and scores it into Scores and Why. autoNote adds notes for any line
        // that is still incomplete. Slots 0-4 hold the columns, slots 6-10 the rows, slot 5 the
        // main diagonal and slot 11 the anti-diagonal.
        var line = new List<int?>();

        // Automatic note-taking
        player.resetNotes();

        // Column scores
        Model.HandType? handType;
        // Column x reads cells (x, 0)..(x, 4). autoNote receives the line's start (x, 0), its step
        // (0, 1) and multiplier 1.
        for (int x = 0; x < 5; x++) {
            line.Clear();
            for (int y = 0; y < 5; y++) {
                if (player.PlacingX == x && player.PlacingY == y && player.QShowPlacing) {
                    line.Add(MVC.Inst.M.DieSum);
                } else {
                    line.Add(player.Grid[x, y]);
                }
            }
            // For an incomplete line, scoreLine returns before sorting, so autoNote sees the cells
            // in grid order along with their gaps.
            player.Scores[x] = scoreLine(player, line, out handType);
            player.Why[x] = handType;
            if (!handType.HasValue) {
                autoNote(player, line, x, 0, 0, 1, 1);
            }
        }

        // Row scores
        for (int y = 0; y < 5; y++) {
            line.Clear();
            for (int x = 0; x < 5; x++) {
                if (player.PlacingX == x && player.PlacingY == y && player.QShowPlacing) {
                    line.Add(MVC.Inst.M.DieSum);
                } else {
                    line.Add(player.Grid[x, y]);
                }
            }
            // Rows fill their slots in reverse: y = 0 goes to slot 10 and y = 4 to slot 6.
            player.Scores[10 - y] = scoreLine(player, line, out handType);
            player.Why[10 - y] = handType;
            if (!handType.HasValue) {
                autoNote(player, line, 0, y, 1, 0, 1);
            }
        }

        // Diagonal scores
        line.Clear();
        for (int xy = 0; xy < 5; xy++) {
            if (player.PlacingX == xy && player.PlacingY == xy && player.QShowPlacing) {
                line.Add(MVC.Inst.M.DieSum);
            } else {
                line.Add(player.Grid[xy, xy]);
            }
        }
        // The diagonal score is doubled after scoring, and autoNote gets multiplier 2 so its
        // suggestions match. For example, a pair on the diagonal counts 2 * SCORE_PAIR.
        player.Scores[5] = scoreLine(player, line, out handType);
        player.Why[5] = handType;
        if (!handType.HasValue) {
            autoNote(player, line, 0, 0, 1, 1, 2);
        }
        if (player.Scores[5].HasValue) {
            player.Scores[5] = player.Scores[5] * 2;
        }
        
        // The anti-diagonal runs (0, 4), (1, 3) ... (4, 0), hence autoNote's start (0, 4) and step
        // (1, -1).
        line.Clear();
        for (int xy = 0; xy < 5; xy++) {
            if (player.PlacingX == xy && player.PlacingY == 4 - xy && player.QShowPlacing) {
                line.Add(MVC.Inst.M.DieSum);
            } else {
                line.Add(player.Grid[xy, 4 - xy]);
            }
        }
        player.Scores[11] = scoreLine(player, line, out handType);
        player.Why[11] = handType;
        if (!handType.HasValue) {
            autoNote(player, line, 0, 4, 1, -1, 2);
        }
        if (player.Scores[11].HasValue) {
            player.Scores[11] = player.Scores[11] * 2;
        }

        // sum
        player.RoundScores[MVC.Inst.M.Round] = player.Scores.Sum();
        // The current round's entry comes from Scores.Sum(), which skips null slots, so an
        // unfinished board still has a partial total. totalScore then adds the three rounds,
        // counting a round with no score as 0.
        player.totalScore = player.RoundScores[0].GetValueOrDefault(0) + player.RoundScores[1].GetValueOrDefault(0) + player.RoundScores[2].GetValueOrDefault(0);
    }

    // Return the score for a given set of values/dice.
    private int? scoreLine(ModelPlayer p, List<int?> line, out Model.HandType? handType) {
        // valueCount[v] counts how often die sum v appears in the line. c[k] counts how many of
        // the 13 sums appear exactly k times, so cells 4,4,4,9,9 give c[3] = 1 and c[2] = 1.
        int[] valueCount = new int[13];
        int[] c = new int[6];

        // Any empty cell means no hand yet, so both the score and the hand type are null and the
        // line is left unsorted.
        if (!line.TrueForAll(i => i.HasValue)) {
            handType = null;
            return null;
        }
        line.Sort((a, b) => (a.Value - b.Value));
        line.ForEach(e => valueCount[e.Value]++);
        foreach (int i in valueCount) {
            c[i]++;
        }

        int first = line.First().Value;
        int last = line.Last().Value;
        int delta = last - first;

        // When all five sums differ, a span of 4 is a straight. It counts as without 7 only for
        // 2..6 or 8..12. For example, 3,4,5,6,7 has line[4] = 7 and line[0] = 3, so it is
        // STRAIGHT_WITH_7. Any other set of distinct sums, such as 2,3,5,8,12, scores NOTHING.
        if (c[1] == 5) {
            if (delta == 4 && (line[4] == 6 || line[0] == 8)) {
                handType = Model.HandType.STRAIGHT_WITHOUT_7;
                return Model.SCORE_STRAIGHT_WITHOUT_7;
            }
            if (delta == 4) {
                handType = Model.HandType.STRAIGHT_WITH_7;
                return Model.SCORE_STRAIGHT_WITH_7;
            }
            handType = Model.HandType.NOTHING;
            return Model.SCORE_NOTHING;
        }

        if (c[5] == 1) {
            handType = Model.HandType.FIVE_OF_A_KIND;
            return Model.SCORE_FIVE_OF_A_KIND;
        }
        // Full house is tested before three of a kind, which would otherwise match its c[3] = 1.
        if ((c[3] == 1) && (c[2] == 1)) {
            handType = Model.HandType.FULL_HOUSE;
            return Model.SCORE_FULL_HOUSE;
        }
        if (c[4] == 1) {
            handType = Model.HandType.FOUR_OF_A_KIND;
            return Model.SCORE_FOUR_OF_A_KIND;
        }
        if (c[2] == 2) {
            handType = Model.HandType.TWO_PAIR;
            return Model.SCORE_TWO_PAIR;
        }
        if (c[3] == 1) {
            handType = Model.HandType.THREE_OF_A_KIND;
            return Model.SCORE_THREE_OF_A_KIND;
        }
        if (c[2] == 1) {
            handType = Model.HandType.PAIR;
            return Model.SCORE_PAIR;
        }

        // Every arrangement of five filled cells matches one of the cases above.
        Debug.LogError("In Control.scoreLine(): We should not hit this condition.");
        handType = null;
        return -1;
    }


    // Automatic note-taking
    private void autoNote(ModelPlayer p, List<int?> line, int sx, int sy, int dx, int dy, int multiplier) {
        // For each sum already in an incomplete line, estimates the hand reached if every empty
        // cell took that sum. It records the estimate through addAutoNoteLine with the line's
        // start (sx, sy), step (dx, dy) and the multiplier applied. The list is changed in place:
        // nulls are removed and the rest is sorted.
        int[] valueCount = new int[13];
        int[] c = new int[6];

        int numMissing = line.RemoveAll(a => (a.HasValue == false));
        // Lines with fewer than three filled cells get no notes. Coming from calculateScores the
        // line has at least one gap, so past this point numMissing is 1 or 2.
        if (line.Count < 3) { return; }

        line.Sort((a, b) => (a.Value - b.Value));
        line.ForEach(e => valueCount[e.Value]++);
        foreach (int i in valueCount) {
            c[i]++;
        }

        int first = line.First().Value;
        int last = line.Last().Value;
        int delta = last - first;
        foreach (var element in line.Distinct()) {
            int value = element.Value;
            int score = 0;
            // Example with one gap and cells 5,5,5,9: value 5 has count 3, so filling the gap
            // gives FOUR_OF_A_KIND. Value 9 has count 1 with c[3] = 1, which gives FULL_HOUSE
            // (5,5,5,9,9).
            if (valueCount[value] == 4) {
                score = Model.SCORE_FIVE_OF_A_KIND;
            } else if (valueCount[value] == 3) {
                if (numMissing == 1) {
                    score = Model.SCORE_FOUR_OF_A_KIND;
                } else {
                    score = Model.SCORE_FIVE_OF_A_KIND;
                }
            } else if (valueCount[value] == 2) {
                // c[2] = 1 means this value is the only pair. With a second pair present, filling
                // the gap with either pair's value makes a full house.
                if (c[2] == 1) {
                    if (numMissing == 1) {
                        score = Model.SCORE_THREE_OF_A_KIND;
                    } else if (numMissing == 2) {
                        score = Model.SCORE_FOUR_OF_A_KIND;
                    } else if (numMissing == 3) {
                        score = Model.SCORE_FIVE_OF_A_KIND;
                    }
                } else {
                    score = Model.SCORE_FULL_HOUSE;
                }
            } else if (valueCount[value] == 1) {
                // Example: cells 4,4,8 with two gaps. Value 8 has count 1 and c[2] = 1, and
                // filling both gaps with 8 gives 4,4,8,8,8, a FULL_HOUSE.
                if (c[3] == 1) {
                    score = Model.SCORE_FULL_HOUSE;
                } else if (c[2] == 1) {
                    if (numMissing == 1) {
                        score = Model.SCORE_TWO_PAIR;
                    } else if (numMissing == 2) {
                        score = Model.SCORE_FULL_HOUSE;
                    }
                } else {
                    if (numMissing == 1) {
                        score = Model.SCORE_PAIR;
                    } else if (numMissing == 2) {
                        score = Model.SCORE_THREE_OF_A_KIND;
                    } else if (numMissing == 3) {
                        score = Model.SCORE_FOUR_OF_A_KIND;
                    } else if (numMissing == 4) {
                        score = Model.SCORE_FIVE_OF_A_KIND;
                    }
                }
            }
            p.addAutoNoteLine(value, score * multiplier, sx, sy, dx, dy);
        }

        // If the filled sums all differ and span at most 4, each absent sum that could still be
        // part of a five-long run gets a straight note. The range widens by the unused span and is
        // clamped to 2..12. For example, 4,5,6 (delta 2) gives candidates 2,3,7,8. Sums 2 and 3
        // reach only up to 6 and score without 7, while 7 and 8 score with 7.
        if (c[1] == line.Count && delta <= 4) {
            // A run counts as containing 7 when its ends straddle 7.
            Func<int, int, int> straightScore = (a, b) => (a <= 7 && b >= 7) ? Model.SCORE_STRAIGHT_WITH_7 : Model.SCORE_STRAIGHT_WITHOUT_7;
            int loI = Mathf.Max(2, first - (4 - delta));
            int hiI = Mathf.Min(12, last + (4 - delta));
            for (int value = loI; value <= hiI; value++) {
                if (valueCount[value] == 0) {
                    p.addAutoNoteLine(value, straightScore(Mathf.Min(first, value), Mathf.Max(value, last)) * multiplier, sx, sy, dx, dy);
                }
            }
        }
    }


    // Go to the next round, or end the game.
    protected void nextRound() {
        // This only reopens input and advances Round. Whether the game ends is decided in nextRoll
        // from Round.
        MVC.Inst.M.GameState = Model.State.PLAYING_ROUND;

        MVC.Inst.M.Round++;
    }

    // Go to the next roll, or if we are done, end the round, or if we are done, end the game.
    protected void nextRoll() {
        Model M = MVC.Inst.M;
        View V = MVC.Inst.V;

        // Increment
        M.RollNumber++;

        // Reset players
        M.Players.ForEach(p => p.QReady = false);

        // Twenty-five rolls fill the 5x5 grid. Random.Range's int upper bound is exclusive, so
        // each die is 1..6 and DieSum is 2..12, within the 13-entry count arrays.
        if (M.RollNumber <= 25) {
            // Only continue to roll the dice if we are not done.

            // * Roll the dice.
            M.Die0 = UnityEngine.Random.Range(1, 7);
            M.Die1 = UnityEngine.Random.Range(1, 7);
            M.DieSum = M.Die0 + M.Die1;
            V.showRoll(M.Die0, M.Die1);

            // DieSum is set before calculateScores so that placement previews use the new roll.
            M.Players.ForEach(p => p.freeGridPosition());
            M.Players.ForEach(p => calculateScores(p));
            M.Players.ForEach(p => V.requestInput(p, M.DieSum));
            M.Players.ForEach(p => V.updatePlayer(p));
        
        } else if (M.Round <= 1) { // New round requested (not end game).
            // After the 25th roll, rounds 0 and 1 go to the clearing animation and a new round,
            // and round 2 ends the game. Any higher Round falls through with no action.
            V.playNewRoundAudio();
            M.GameState = Model.State.ANIMATE_NEW_ROUND;

            M.Players.ForEach(p => V.updatePlayer(p));

            StartCoroutine(animateNewRound());

        } else if (M.Round == 2) { // Game over.
            MVC.Inst.V.playGameOverAudio();
            StartCoroutine(animateEndGame());
        }
    }

    /// <summary>
    /// Clears score slots 11 down to 0, then all 25 grid cells in a spiral: column 0 from y 4 to 0,
    /// row 0 to x 4, column 4 back to y 4, row 4 back to x 1, and inward to the center (2, 2). Each
    /// step plays a sound, refreshes every player and pauses.
    /// </summary>
    IEnumerator animateNewRound() {
        Model M = MVC.Inst.M;
        View V = MVC.Inst.V;

        yield return new WaitForSeconds(0.1f);

        // One WaitForSeconds object is reused for every step.
        WaitForSeconds delay = new WaitForSeconds(0.02f);

        // Clear score lines
        for (int i = 11; i >= 0; i--) {
            V.playClearAudio();
            M.Players.ForEach(p => p.Scores[i] = null);
            M.Players.ForEach(p => V.updatePlayer(p));
            yield return delay;
        }

        // Clear grid.
        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[0, 4] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[0, 3] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[0, 2] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[0, 1] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[0, 0] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[1, 0] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[2, 0] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[3, 0] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[4, 0] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[4, 1] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[4, 2] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[4, 3] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[4, 4] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[3, 4] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[2, 4] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[1, 4] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[1, 3] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[1, 2] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[1, 1] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[2, 1] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[3, 1] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[3, 2] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[3, 3] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[2, 3] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        V.playClearAudio();
        M.Players.ForEach(p => p.Grid[2, 2] = null);
        M.Players.ForEach(p => V.updatePlayer(p));
        yield return delay;

        // The model is reset before nextRound and nextRoll, so the new round starts from the reset
        // state.
        M.reset();

        nextRound();
        nextRoll();

        yield return null;
    }

    IEnumerator animateEndGame() {
        Model M = MVC.Inst.M;
        View V = MVC.Inst.V;
        // GAME_OVER is set first, which blocks toggleHuman and toggleReady, and each total is
        // recorded with appendScore before the delay.
        M.GameState = Model.State.GAME_OVER;
        M.Players.ForEach(p => M.appendScore(p.totalScore));

        yield return new WaitForSeconds(0.5f);

        // After sorting by descending total, ranks are zero-based: tied players share the earlier
        // place and the next score skips ahead. For example, totals 50, 50, 30 give ranks 0, 0, 2.
        M.Players.Sort((x, y) => (y.totalScore - x.totalScore));
        int previousScore = M.Players[0].totalScore;
        int previousPlace = 0;
        int place = 0;
        while (place < M.Players.Count) {
            var p = M.Players[place];
            if (p.totalScore == previousScore) {
                p.Rank = previousPlace;
            } else {
                p.Rank = place;
                previousScore = p.totalScore;
                previousPlace = place;
            }
            place++;
        }

        // Players are redrawn from the lowest total to the highest.
        for (int i = (M.Players.Count - 1); i >= 0; i--) {
            V.updatePlayer(M.Players[i]);
        }
    }



}
