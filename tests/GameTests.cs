/*
 * Drives the game through Control's public methods as Program does, running frames until nothing
 * waits. The game state lives in statics, so every test begins at startScreen, which reuses the
 * scene's Control and returns to the start screen. play seats the humans and AI players and
 * presses play, and fill writes values straight into seat 0's grid along one score slot's line.
 * The tests cover hand scoring, notes, awards and holdouts, the turn to round two, final ranks and
 * saved high scores, and AI turns.
 */
using UnityEngine;
using System.Linq;
using Xunit;

// The game keeps its state in statics (MVC.Inst, the engine's scene).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {

    private static void frames() {
        while (Application.runFrame()) {
        }
    }

    // The scene's Control, back on a fresh start screen.
    private static Control startScreen() {
        Control control = Object.FindObjectOfType<Control>() ?? new GameObject().AddComponent<Control>();
        control.pressedReturnToMainMenu();
        frames();
        return control;
    }

    // A game at its first roll, or further when no human seat waits.
    private static Control play(int[] humans, params int[] ais) {
        Control control = startScreen();
        foreach (int pos in humans.Concat(ais)) {
            control.addPlayer(pos);
        }
        foreach (int pos in ais) {
            control.playerHuman(pos, false);
        }
        control.pressedPlay();
        frames();
        return control;
    }

    // Puts these values on seat 0's grid along the line of a score slot, then rescores it.
    private static ModelPlayer fill(Control control, int slot, string values) {
        ModelPlayer p = MVC.Inst.M.player(0);
        int[] v = values.Split(' ').Select(int.Parse).ToArray();
        for (int i = 0; i < v.Length; i++) {
            int x = slot < 5 ? slot : i;
            // Slots 0 to 4 are columns (x = slot), slot 5 the diagonal (i, i), slot 11 the
            // anti-diagonal (i, 4 - i), and slots 6 to 10 are rows with y = 10 - slot, so slot 9
            // is row 1.
            int y = slot < 5 || slot == 5 ? i : slot == 11 ? 4 - i : 10 - slot;
            p.Grid[x, y] = v[i];
        }
        control.playerPlacing(0, p.PlacingX, p.PlacingY, false);
        return p;
    }

    [Fact]
    public void playersAreNumberedInSeatOrderAtTheFirstRoll() {
        Control control = startScreen();
        control.addPlayer(2);
        control.addPlayer(1);
        control.addPlayer(0);
        control.removePlayer(1);
        control.pressedPlay();
        frames();
        Model M = MVC.Inst.M;
        // Seat 1 was removed, so seats 0 and 2 remain and take PlayerIds 0 and 1 in seat order,
        // not in the order they were added.
        Assert.Equal(new[] { 0, 2 }, M.Players.Select(p => p.Position));
        Assert.Equal(new[] { 0, 1 }, M.Players.Select(p => p.PlayerId));
        Assert.Equal(1, M.RollNumber);
    }

    [Fact]
    public void playWithNoSeatChosenPlaysOneAtSeatZero() {
        startScreen().pressedPlay();
        frames();
        Assert.Equal(0, MVC.Inst.M.Players.Single().Position);
        Assert.Equal(1, MVC.Inst.M.RollNumber);
    }

    /// <summary>
    /// Order along the line does not matter for a straight, as 7 5 3 6 4 shows. Slots 5 and 11
    /// score double: five 7s on the diagonal give 300, twice 150, and a pair on the anti-diagonal
    /// gives 20.
    /// </summary>
    [Theory]
    [InlineData("2 4 6 8 10", Model.HandType.NOTHING, 0, 0)]
    [InlineData("3 3 5 6 8", Model.HandType.PAIR, 1, 10)]
    [InlineData("3 5 3 5 8", Model.HandType.TWO_PAIR, 2, 30)]
    [InlineData("4 4 4 6 8", Model.HandType.THREE_OF_A_KIND, 3, 40)]
    [InlineData("7 5 3 6 4", Model.HandType.STRAIGHT_WITH_7, 4, 50)]
    [InlineData("9 4 9 4 9", Model.HandType.FULL_HOUSE, 10, 80)]
    [InlineData("6 6 2 6 6", Model.HandType.FOUR_OF_A_KIND, 9, 100)]
    [InlineData("2 3 4 5 6", Model.HandType.STRAIGHT_WITHOUT_7, 6, 120)]
    [InlineData("12 11 10 9 8", Model.HandType.STRAIGHT_WITHOUT_7, 8, 120)]
    [InlineData("7 7 7 7 7", Model.HandType.FIVE_OF_A_KIND, 5, 300)]
    [InlineData("3 3 5 6 8", Model.HandType.PAIR, 11, 20)]
    public void aFullLineScoresItsHand(string values, Model.HandType hand, int slot, int score) {
        ModelPlayer p = fill(play(new[] { 0 }), slot, values);
        Assert.Equal(hand, p.Why[slot]);
        Assert.Equal(score, p.Scores[slot]);
        Assert.Equal(score, p.totalScore);
    }

    [Fact]
    public void emptyCellsNoteWhatEachValueCouldStillScore() {
        Control control = play(new[] { 0 });
        // Column 4 gets 5, 5, 9 in rows 0 to 2, and the diagonal gets 5, 6, 8 at (0,0), (1,1) and
        // (2,2), leaving (4,3), (4,4) and (3,3) open.
        fill(control, 4, "5 5 9");
        ModelPlayer p = fill(control, 5, "5 6 8");
        // A pair with two cells open could become four of a kind.
        Assert.Equal(Model.SCORE_FOUR_OF_A_KIND, p.Notes[4, 3, 5]);
        // The notes of the lines through a cell add up: a full house in the column, and a
        // straight with 7 on the diagonal, doubled.
        Assert.Equal(Model.SCORE_FULL_HOUSE + 2 * Model.SCORE_STRAIGHT_WITH_7, p.Notes[4, 4, 9]);
        // A 5 at (3,3) joins the diagonal's 5 6 8 with (4,4) still open, and the doubled diagonal
        // gives 2 × 40.
        Assert.Equal(2 * Model.SCORE_THREE_OF_A_KIND, p.Notes[3, 3, 5]);
        Assert.Equal(0, p.Notes[4, 0, 5]);
    }

    [Fact]
    public void aHandTypeGoesToItsSingleHolderAndTheRoundToItsHoldout() {
        Control control = play(new[] { 0, 1 });
        ModelPlayer p = fill(control, 4, "3 3 5 6 8");
        control.toggleReady(0);
        control.toggleReady(1);
        Model M = MVC.Inst.M;
        Assert.Equal(Model.HandType.PAIR, p.ScoreAchievement[4]);
        Assert.True(M.AwardedHandTypes[Model.HandType.PAIR]);
        Assert.False(M.AwardedHandTypes[Model.HandType.NOTHING]);
        // Seat 1 is the only player still on zero.
        Assert.Equal(1, M.Holdouts[1]);
    }

    [Fact]
    public void theSecondRoundStartsOnRollOneWithAnEmptyGridAndTheFirstRoundKept() {
        Control control = play(new[] { 0 });
        Model M = MVC.Inst.M;
        ModelPlayer p = M.player(0);
        // These 24 readies place rolls 1 to 24; the ready below places the 25th roll and fills the
        // grid.
        for (int roll = 1; roll < 25; roll++) {
            control.toggleReady(0);
            frames();
        }
        control.toggleReady(0);
        // .Value would throw if round one had no score yet, so this also checks that the score is
        // set before any frame runs.
        int first = p.RoundScores[1].Value;
        Assert.Contains(true, M.AwardedHandTypes.Values);
        frames();
        Assert.Equal(2, M.Round);
        Assert.Equal(1, M.RollNumber);
        Assert.All(p.Grid.Cast<int?>(), cell => Assert.Null(cell));
        Assert.Equal(first, p.RoundScores[1]);
        Assert.Equal(first, p.totalScore);
        Assert.DoesNotContain(true, M.AwardedHandTypes.Values);
        Assert.All(p.ScoreAchievement, award => Assert.Null(award));
    }

    [Fact]
    public void theEndRanksThePlayersAndSavesTheirScores() {
        PlayerPrefs.SetString("HighScores", "");
        Control control = play(new[] { 0 }, 1, 2);
        control.playerPlacing(0, 4, 4, true);
        control.toggleReady(0);
        frames();
        // Handing seat 0 to the AI lets the frames below finish the game with no more input.
        control.toggleHuman(0);
        frames();
        Model M = MVC.Inst.M;
        Assert.Equal(Model.State.GAME_OVER, M.GameState);
        // Tied players share the place of the first with that total.
        Assert.All(M.Players, p => Assert.Equal(M.Players.Count(o => o.totalScore > p.totalScore), p.Rank));
        int[] totals = M.Players.Select(p => p.totalScore).OrderByDescending(t => t).ToArray();
        startScreen();
        // Three totals fit within the ten that are kept, so all of them come back, best first,
        // after the start screen.
        Assert.Equal(totals, MVC.Inst.M.HighScores);
    }

    [Fact]
    public void aiSeatsPlayToTheEndWithNoInput() {
        // With no human seat, the frames inside play run the whole game: it ends in round 2 with
        // every cell filled.
        play(new int[0], 0, 1);
        Model M = MVC.Inst.M;
        Assert.Equal(Model.State.GAME_OVER, M.GameState);
        Assert.Equal(2, M.Round);
        Assert.All(M.Players, p => Assert.DoesNotContain(null, p.Grid.Cast<int?>()));
    }

    [Fact]
    public void aReadyOnAnAISeatChangesNothingWhileAHumanWaits() {
        Control control = play(new[] { 0 }, 1);
        Model M = MVC.Inst.M;
        // This ready is a touch on an AI seat: it sets QReady, but the roll stays at 1 until the
        // human readies.
        control.toggleReady(1);
        frames();
        Assert.True(M.player(1).QReady);
        Assert.Equal(1, M.RollNumber);
        control.toggleReady(0);
        frames();
        Assert.Equal(2, M.RollNumber);
        Assert.All(M.Players, p => Assert.Single(p.Grid.Cast<int?>(), cell => cell.HasValue));
    }

    [Fact]
    public void aHumanHandedToTheAIMidRoundIsReadyAtOnce() {
        Control control = play(new[] { 0, 1 });
        Model M = MVC.Inst.M;
        control.toggleReady(1);
        // toggleHuman marks the seat ready at once, before any frame; seat 1 is already ready, so
        // the frames move on to roll 2.
        control.toggleHuman(0);
        Assert.True(M.player(0).QReady);
        frames();
        Assert.Equal(2, M.RollNumber);
    }
}
