using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using BUtility;

// The game's state: the players, the round and roll, the dice, the awards and the high scores.
public class Model : ScriptableObject {

    // START_SCREEN comes first, so that no ready toggle counts before play.
    public enum State { START_SCREEN, PLAYING_ROUND, ANIMATE_DIE_ROLL, ANIMATE_NEW_ROUND, GAME_OVER }

    public enum HandType {
        NOTHING, PAIR, TWO_PAIR, THREE_OF_A_KIND, STRAIGHT_WITH_7, FULL_HOUSE, FOUR_OF_A_KIND,
        STRAIGHT_WITHOUT_7, FIVE_OF_A_KIND
    }

    // Rarer hands of two-dice sums score more.
    public const int SCORE_NOTHING = 0;
    public const int SCORE_PAIR = 10;
    public const int SCORE_TWO_PAIR = 30;
    public const int SCORE_THREE_OF_A_KIND = 40;
    public const int SCORE_STRAIGHT_WITH_7 = 50;
    public const int SCORE_FULL_HOUSE = 80;
    public const int SCORE_FOUR_OF_A_KIND = 100;
    public const int SCORE_STRAIGHT_WITHOUT_7 = 120;
    public const int SCORE_FIVE_OF_A_KIND = 150;

    private const string HIGH_SCORES_KEY = "HighScores";

    public State GameState;
    public List<ModelPlayer> Players = new List<ModelPlayer>();
    public int Round, RollNumber, Die0, Die1, DieSum;
    // The PlayerId of each round's holdout, indexed by Round; slot 0 is unused.
    public int?[] Holdouts = new int?[3];
    public Dictionary<HandType, bool> AwardedHandTypes = EnumUtil.GetValues<HandType>().ToDictionary(h => h, h => false);
    // The ten best final totals, best first.
    public List<int> HighScores = new List<int>();

    // The player at that seat.
    public ModelPlayer player(int pos) {
        return Players.Find(p => p.Position == pos);
    }

    public void initialize() {
        HighScores = PlayerPrefs.GetString(HIGH_SCORES_KEY).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
    }

    public void appendScore(int score) {
        HighScores.Add(score);
        HighScores = HighScores.OrderByDescending(s => s).Take(10).ToList();
        PlayerPrefs.SetString(HIGH_SCORES_KEY, string.Join(",", HighScores));
    }

    // Readies the next round: the rolls start again and the awards are free; round scores stay.
    public void reset() {
        RollNumber = 0;
        foreach (HandType h in AwardedHandTypes.Keys.ToList()) {
            AwardedHandTypes[h] = false;
        }
        Players.ForEach(p => Array.Clear(p.ScoreAchievement));
    }
}
