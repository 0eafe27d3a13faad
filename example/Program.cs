using System;
using UnityEngine;

/// <summary>
/// Starts the game the way the engine would: the loader scene first, which loads the game scene
/// after a second; then plays the commands read from standard input (see Commands).
/// </summary>
public static class Program
{
    public static int Main()
    {
        SceneBuilder.Register();
        EngineHost.LoadScene(SceneBuilder.LoaderSceneName);

        var seconds = 0f;
        while (!IsAtStartMenu() && seconds < 10f)
        {
            EngineHost.Frame(Commands.FrameSeconds);
            seconds += Commands.FrameSeconds;
        }
        if (!IsAtStartMenu())
        {
            Console.WriteLine("error: the game did not reach its start menu");
            return 1;
        }
        // Half a second more lets the services answer (store, sign-in, rewarded video).
        EngineHost.Run(0.5f);
        Console.WriteLine("The game is up after {0:0.00} s: state {1}.", seconds + 0.5f, GameManager.Instance.CurrentState);

        var failed = false;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (line.Trim() == "quit")
            {
                break;
            }
            failed |= !Commands.Execute(line, Console.Out);
        }
        return failed ? 1 : 0;
    }

    private static bool IsAtStartMenu()
    {
        return GameManager.Instance != null && GameManager.Instance.CurrentState == GameState.Initializing;
    }
}
