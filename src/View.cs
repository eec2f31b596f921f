/*
 * Draws the game on the console through Debug.Log, reading the shared model at MVC.Inst.M on every
 * call, so the class keeps no state of its own. updatePlayer writes a header line, then a
 * five-by-five board with each row's score slot at its right and the column and diagonal slots
 * beneath. requestInput is where an AI seat takes its turn: instead of printing, it sends a ready
 * to the scene's Control, the same method that a human's ready reaches. The audio methods only
 * print a marker line.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

// What the players see and hear, drawn on the console through Debug.Log: the console is the screen
// and the speaker.
public class View {

    public void renderHighScores() {
        List<int> scores = MVC.Inst.M.HighScores;
        Debug.Log("High scores: " + (scores.Count == 0 ? "none yet" : string.Join(", ", scores)));
    }

    public void initializeGameBoard() {
        MVC.Inst.M.Players.ForEach(p => Debug.Log("Seat " + p.Position + ": player " + p.PlayerId + ", " + (p.QHuman ? "human" : "AI")));
    }

    public void showRoll(int die0, int die1) {
        Model M = MVC.Inst.M;
        Debug.Log("Round " + M.Round + ", roll " + M.RollNumber + ": " + die0 + " + " + die1 + " = " + (die0 + die1));
    }

    // A human is asked to place the sum; an AI player takes the cell that freeGridPosition chose.
    public void requestInput(ModelPlayer p, int dieSum) {
        if (p.QHuman) {
            Debug.Log("Seat " + p.Position + ": place " + dieSum + ", then ready");
        } else {
            Object.FindObjectOfType<Control>().toggleReady(p.Position, qTouchedByAI: true);
        }
    }

    public void requestComplete(ModelPlayer p) {
        Debug.Log("Seat " + p.Position + " placed " + p.Grid[p.PlacingX, p.PlacingY] + " at " + p.PlacingX + " " + p.PlacingY);
    }

    // The player's board: empty cells show their note for the current die, "[n]" the die being
    // placed, "*" a score that won an award.
    public void updatePlayer(ModelPlayer p) {
        Model M = MVC.Inst.M;
        // Skip(1) drops the unused slot 0, and an unscored round shows "-", so a player with 40 in
        // round one reads "rounds 40 -".
        string head = "Seat " + p.Position + (p.QHuman ? ", human" : ", AI") + (p.QReady ? ", ready" : ", not ready")
            + ", rounds " + string.Join(" ", p.RoundScores.Skip(1).Select(s => s?.ToString() ?? "-")) + ", total " + p.totalScore;
        for (int round = 1; round <= 2; round++) {
            // Holdouts hold PlayerIds, not seats, and a player can be the holdout of both rounds,
            // which adds two clauses.
            if (M.Holdouts[round] == p.PlayerId) {
                head += ", holdout of round " + round;
            }
        }
        if (M.GameState == Model.State.GAME_OVER) {
            // Rank counts from zero, so rank 0 is shown as place 1.
            head += ", place " + (p.Rank + 1);
        }
        var lines = new List<string> { head };
        for (int y = 0; y < 5; y++) {
            string row = "";
            for (int x = 0; x < 5; x++) {
                row += cell(p, x, y, M.DieSum).PadLeft(6);
            }
            // Row y pairs with slot 10 - y: the top row shows slot 10 and the bottom row slot 6.
            lines.Add(row + "  | " + score(p, 10 - y));
        }
        lines.Add(string.Concat(Enumerable.Range(0, 5).Select(x => score(p, x).PadLeft(6))) + "  diagonals " + score(p, 5) + " " + score(p, 11));
        Debug.Log(string.Join("\n", lines));
    }

    private string cell(ModelPlayer p, int x, int y, int dieSum) {
        // The placing marker is checked first, so it shows over whatever value or note that cell
        // holds.
        if (p.QShowPlacing && p.PlacingX == x && p.PlacingY == y) {
            return "[" + dieSum + "]";
        }
        if (p.Grid[x, y].HasValue) {
            return p.Grid[x, y].ToString();
        }
        // Notes are read for the current die sum: a cell with note 100 shows +100, and one with no
        // note shows a dot.
        return p.Notes[x, y, dieSum] > 0 ? "+" + p.Notes[x, y, dieSum] : ".";
    }

    private string score(ModelPlayer p, int slot) {
        // A slot scored 40 that won an award shows "40*"; an unscored slot shows "-".
        return (p.Scores[slot]?.ToString() ?? "-") + (p.ScoreAchievement[slot].HasValue ? "*" : "");
    }

    public void playButtonClickAudio() {
        Debug.Log("(sound: click)");
    }

    public void playNewRoundAudio() {
        Debug.Log("(sound: new round)");
    }

    public void playGameOverAudio() {
        Debug.Log("(sound: game over)");
    }

    public void playClearAudio() {
        Debug.Log("(sound: clear)");
    }
}
