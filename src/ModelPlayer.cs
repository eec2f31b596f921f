using UnityEngine;
using System;
using System.Linq;

// One player's seat, grid, scores and notes.
public class ModelPlayer : ScriptableObject {
    public int Position, PlayerId, PlacingX, PlacingY, Rank;
    public int totalScore;
    public bool QHuman = true, QReady, QShowPlacing;
    // Grid[x, y] holds the die sum placed there, or null.
    public int?[,] Grid = new int?[5, 5];
    // Score slots: columns 0..4, diagonal 5, rows 10 down to 6, anti-diagonal 11.
    public int?[] Scores = new int?[12];
    public Model.HandType?[] Why = new Model.HandType?[12];
    // The hand type that a slot won as an award, or null.
    public Model.HandType?[] ScoreAchievement = new Model.HandType?[12];
    // Indexed by Round; slot 0 is unused.
    public int?[] RoundScores = new int?[3];
    // Notes[x, y, value]: what placing value in that empty cell adds over the lines through it.
    public int[,,] Notes = new int[5, 5, 13];

    public void resetNotes() {
        Array.Clear(Notes);
    }

    // A line runs five cells from (sx, sy) in steps of (dx, dy).
    public void addAutoNoteLine(int value, int score, int sx, int sy, int dx, int dy) {
        for (int i = 0; i < 5; i++) {
            int x = sx + i * dx;
            int y = sy + i * dy;
            if (!Grid[x, y].HasValue) {
                Notes[x, y, value] += score;
            }
        }
    }

    public void lockDown(int dieSum) {
        Grid[PlacingX, PlacingY] = dieSum;
        QShowPlacing = false;
    }

    // Before each roll: a taken placing cell moves to the first empty cell, and the die shows there.
    public void freeGridPosition() {
        if (Grid[PlacingX, PlacingY].HasValue) {
            int free = Enumerable.Range(0, 25).First(i => !Grid[i % 5, i / 5].HasValue);
            PlacingX = free % 5;
            PlacingY = free / 5;
        }
        QShowPlacing = true;
    }
}
