// The start: it plays the Unity engine's part. It puts a Control in the scene, runs the engine's
// frames, and turns each console command into the call that the game's button or touch makes.
using UnityEngine;
using System;

public static class Program {
    private const string COMMANDS = "Commands: add SEAT, remove SEAT, human SEAT yes|no, toggle SEAT, play, place SEAT X Y, ready SEAT, menu, instructions, exit";

    /// <summary>
    /// The Control joins the scene through AddComponent, and this first runFrames calls its Start
    /// and plays out whatever that starts before the command list is printed.
    /// </summary>
    public static void Main() {
        Control control = new GameObject().AddComponent<Control>();
        runFrames();
        Console.WriteLine(COMMANDS);
        string line;
        while ((line = Console.ReadLine()) != null) {
            // Runs of spaces give no empty words, so a blank or all-space line is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // A missing word throws IndexOutOfRangeException and a non-number throws
            // FormatException; both land in the catch below, which logs the message and reads the
            // next line.
            Func<int, int> arg = i => int.Parse(words[i]);
            try {
                switch (words[0]) {
                    case "add": control.addPlayer(arg(1)); break;
                    case "remove": control.removePlayer(arg(1)); break;
                    // Any word but yes counts as no.
                    case "human": control.playerHuman(arg(1), words[2] == "yes"); break;
                    case "toggle": control.toggleHuman(arg(1)); break;
                    case "play": control.pressedPlay(); break;
                    case "place":
                        // A filled cell takes no touch.
                        if (MVC.Inst.M.player(arg(1)).Grid[arg(2), arg(3)].HasValue) {
                            Console.WriteLine("That cell already holds a die.");
                        } else {
                            control.playerPlacing(arg(1), arg(2), arg(3), true);
                        }
                        break;
                    case "ready": control.toggleReady(arg(1)); break;
                    case "menu": control.pressedReturnToMainMenu(); break;
                    case "instructions": control.pressedInstructions(); break;
                    case "exit": control.pressedExit(); break;
                    default: Console.WriteLine(COMMANDS); break;
                }
                // Frames run after every command, so the coroutines and level loads that it queued
                // finish before the next line is read.
                runFrames();
            } catch (Exception e) {
                Debug.LogError(e.Message);
            }
        }
    }

    private static void runFrames() {
        // runFrame says whether a level load, a Start call or a coroutine still waits; the loop
        // stops at the first frame that leaves none.
        while (Application.runFrame()) {
        }
    }
}
