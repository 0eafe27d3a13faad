/*
 * Turns text lines into simulated player input and reports the game's state as text. Execute
 * splits a line into words, checks the word count and parses numbers, then runs one action; each
 * action feeds touches to EngineHost or invokes game objects, then advances the engine in steps of
 * FrameSeconds. A command fails in one of three ways, each printing one "error:" line to the given
 * writer and returning false: a CommandException for bad input, an exception that escapes the
 * game, or growth of EngineHost.Exceptions while the command ran. Show reads the game's singletons
 * and the active scene objects to describe panels, texts, buttons and moving objects.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a player does, one command a line: touches, button clicks, swipes and waiting. Each
/// command runs some frames after it; a bad line writes why and returns false.
/// </summary>
public static class Commands
{
    /// <summary>
    /// One frame at 60 frames per second, about 0.0167 s; every command advances the engine in
    /// steps of this size, and Program uses it too while waiting for the start menu.
    /// </summary>
    public const float FrameSeconds = 1f / 60f;

    /// <summary>
    /// Printed after an unknown command or a wrong argument count; capitals name arguments and
    /// square brackets mark optional ones.
    /// </summary>
    private const string Usage = "tap X Y | hold X Y SECONDS | press OBJECT METHOD [ARG] | click OBJECT [N] | drag DX | wait SECONDS | show | quit";

    public static bool Execute(string line, TextWriter output)
    {
        // A null line counts as empty, and runs of spaces and tabs collapse, so "tap   10\t20"
        // gives exactly three words.
        var words = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines such as "# setup" succeed at once, without advancing any frame.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }

        // Game code may log exceptions instead of letting them escape; comparing this count
        // afterwards makes only the errors logged during this line fail it.
        var exceptionsBefore = EngineHost.Exceptions.Count;
        try
        {
            switch (words[0])
            {
                case "tap":
                    // Expect counts the command word itself, so "tap 10" has two words and is
                    // rejected.
                    Expect(words, 3, 3);
                    Tap(Number(words[1]), Number(words[2]));
                    break;
                case "hold":
                    Expect(words, 4, 4);
                    Hold(Number(words[1]), Number(words[2]), Number(words[3]));
                    break;
                case "press":
                    // Press takes any number of words after the method name.
                    Expect(words, 3, int.MaxValue);
                    // The extra words are rejoined with single spaces, so "press UI Play Hard"
                    // passes "Hard" and "press UI Play" passes null.
                    Press(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    break;
                case "click":
                    Expect(words, 2, 3);
                    // The cast truncates toward zero, so "click RetryButton 2.9" picks the second
                    // match.
                    Click(words[1], words.Length > 2 ? (int)Number(words[2]) : 1);
                    break;
                case "drag":
                    Expect(words, 2, 2);
                    Drag(Number(words[1]));
                    break;
                case "wait":
                    Expect(words, 2, 2);
                    var seconds = Number(words[1]);
                    // Negative waits are rejected here; Hold checks its own duration and refuses
                    // zero as well.
                    if (seconds < 0)
                    {
                        throw new CommandException("wait needs a number of seconds, not " + words[1]);
                    }
                    EngineHost.Run(seconds);
                    break;
                case "show":
                    Expect(words, 1, 1);
                    Show(output);
                    break;
                // Does nothing here; Program stops reading before it passes a "quit" line to
                // Execute.
                case "quit":
                    break;
                default:
                    throw new CommandException("unknown command '" + words[0] + "'; commands: " + Usage);
            }
            var thrown = EngineHost.Exceptions.Count - exceptionsBefore;
            if (thrown > 0)
            {
                // Blank and comment lines returned earlier, so line is not null here.
                output.WriteLine("error: the game threw " + thrown + " exception(s) during '" + line.Trim() + "' (logged above)");
                return false;
            }
            return true;
        }
        catch (CommandException e)
        {
            output.WriteLine("error: " + e.Message);
            return false;
        }
        catch (Exception e)
        {
            // Game exceptions that escape a command, such as one thrown by a handler Click
            // invokes, print with their stack trace through ToString.
            output.WriteLine("error: the game threw " + e);
            return false;
        }
    }

    /// <summary>A touch at screen pixels for one frame, then released for one frame.</summary>
    public static void Tap(float x, float y)
    {
        // Finger 0 stays down for exactly one frame; the emptied touch list and the second frame
        // let the game see the release.
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y) });
        EngineHost.Frame(FrameSeconds);
        EngineHost.SetTouches();
        EngineHost.Frame(FrameSeconds);
    }

    /// <summary>A touch held still at screen pixels for that many seconds, then released.</summary>
    public static void Hold(float x, float y, float seconds)
    {
        // Zero and negative durations are refused before any touch is set.
        if (seconds <= 0)
        {
            throw new CommandException("hold needs a positive number of seconds");
        }
        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y) });
        EngineHost.Run(seconds);
        EngineHost.SetTouches();
        EngineHost.Frame(FrameSeconds);
    }

    /// <summary>What a UI button's click calls: SendMessage on the named active object.</summary>
    public static void Press(string objectName, string method, string argument)
    {
        // GameObject.Find returns only active objects, so a hidden panel's child is reported as
        // missing.
        var target = GameObject.Find(objectName);
        if (target == null)
        {
            throw new CommandException("no active object named '" + objectName + "'");
        }
        // Inactive children are included, but the filter keeps only components on the target
        // itself, so a method defined on a child does not count.
        var receivers = target.GetComponentsInChildren<MonoBehaviour>(true).Where(cur => cur.gameObject == target);
        // A method counts when it has at most one parameter, since SendMessage passes at most one
        // argument.
        if (!receivers.Any(cur => HasMethod(cur.GetType(), method)))
        {
            throw new CommandException("'" + objectName + "' has no method " + method);
        }
        target.SendMessage(method, argument);
        // Two frames run after the message, the same as after Click.
        EngineHost.Frame(FrameSeconds);
        EngineHost.Frame(FrameSeconds);
    }

    /// <summary>Invokes the onClick of the n-th (from 1) active object of that name holding a Button.</summary>
    public static void Click(string objectName, int index)
    {
        // Matches are counted in SceneObjects order; inactive objects and objects without a Button
        // are skipped before the index applies.
        var buttons = EngineHost.SceneObjects
            .Where(cur => cur != null && cur.name == objectName && cur.activeInHierarchy)
            .Select(cur => cur.GetComponent<Button>())
            .Where(cur => cur != null)
            .ToList();
        if (buttons.Count == 0)
        {
            throw new CommandException("no active button named '" + objectName + "'");
        }
        if (index < 1 || index > buttons.Count)
        {
            throw new CommandException("there are " + buttons.Count + " active buttons named '" + objectName + "'");
        }
        var button = buttons[index - 1];
        // UnityEvent.Invoke would run the listeners even on a disabled button, so this check
        // refuses what a player could not press; Show marks such buttons "(not interactable)".
        if (!button.enabled || !button.interactable)
        {
            throw new CommandException("'" + objectName + "' is not interactable");
        }
        button.onClick.Invoke();
        EngineHost.Frame(FrameSeconds);
        EngineHost.Frame(FrameSeconds);
    }

    /// <summary>A swipe of dx pixels on the store list: the drag over a few frames, then the snap until it settles.</summary>
    public static void Drag(float dx)
    {
        // Takes the first active StoreScrollController in SceneObjects order.
        var snap = EngineHost.SceneObjects
            .Where(cur => cur != null && cur.activeInHierarchy)
            .Select(cur => cur.GetComponent<StoreScrollController>())
            .FirstOrDefault(cur => cur != null);
        if (snap == null)
        {
            throw new CommandException("the store list is not on screen");
        }

        // The swipe is spread evenly: "drag -300" moves the content by -50 on each of six frames.
        const int dragFrames = 6;
        snap.StartDrag();
        for (var i = 0; i < dragFrames; i++)
        {
            snap.ScrollRect.Drag(new Vector2(dx / dragFrames, 0));
            EngineHost.Frame(FrameSeconds);
        }
        snap.EndDrag();
        // The list snaps while the swipe's speed dies away; the centred item's sample explosion
        // starts once it is slow enough.
        for (var i = 0; i < 300 && snap.ScrollRect.velocity.magnitude >= snap.SnappingFinishedThreshold; i++)
        {
            // The loop stops once the list's speed falls below the controller's threshold, or
            // after 300 frames, which is 5 s at FrameSeconds.
            EngineHost.Frame(FrameSeconds);
        }
        // Two more frames run after the speed drops.
        EngineHost.Frame(FrameSeconds);
        EngineHost.Frame(FrameSeconds);
    }

    /// <summary>The screen as text.</summary>
    public static void Show(TextWriter output)
    {
        var game = GameManager.Instance;
        // Only GameManager.Instance is checked for null; the score, sound and UI singletons read
        // below are used directly.
        if (game == null)
        {
            output.WriteLine("the game scene is not loaded");
            return;
        }

        var score = ScoreManager.Instance;
        // InvariantCulture keeps "." as decimal point; a time scale of 0.5 prints "0.5" and 1
        // prints "1", and "-" stands for no current difficulty.
        output.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "state {0} | difficulty {1} | score {2} | high score {3} | coins {4} | multiplier x{5} | time scale {6:0.##} | music {7}, {8}",
            game.CurrentState, game.CurrentDifficulty != null ? game.CurrentDifficulty.DifficultyKind.ToString() : "-",
            score.Score, score.HighScore, score.Coins, score.CurrentComboMultiplier, Time.timeScale, SoundManager.Instance.Mode,
            SoundManager.Instance.MusicSource.isPlaying ? "playing" : "silent"));

        var ui = UIController.Instance;
        // The six panels print in this fixed order whenever they are active in the hierarchy.
        var panels = new[] { ui.StartUI, ui.GameUI, ui.PauseUI, ui.GameOverUI, ui.BonusUI, ui.StoreUI }
            .Where(cur => cur.activeInHierarchy)
            .Select(cur => cur.name);
        output.WriteLine("panels: " + string.Join(", ", panels));

        // Collected once and reused for the texts, buttons, music icons and world objects below.
        var visible = EngineHost.SceneObjects.Where(cur => cur != null && cur.activeInHierarchy).ToList();
        output.WriteLine("texts:");
        foreach (var go in visible)
        {
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                output.WriteLine("  " + go.name + ": \"" + text.text + "\"");
            }
        }

        var buttons = visible
            .Select(cur => cur.GetComponent<Button>())
            .Where(cur => cur != null && cur.enabled)
            .Select(cur => cur.interactable ? cur.name : cur.name + " (not interactable)")
            .ToList();
        output.WriteLine("buttons: " + string.Join(", ", buttons));
        foreach (var icon in visible.Select(cur => cur.GetComponent<MusicIconController>()).Where(cur => cur != null))
        {
            output.WriteLine("music icon: " + icon.GetComponent<Image>().sprite.name);
        }
        if (BannerClient.Created.Any(cur => cur.IsVisible))
        {
            output.WriteLine("banner ad shown");
        }

        // Only unfinished boosters print; one with Duration 10 and PassedTime 7.5 shows "2.5 s
        // left".
        var badges = ui.BoosterDisplay.GetComponentsInChildren<BoosterUI>()
            .Where(cur => cur.Booster != null && !cur.Booster.IsFinished)
            .Select(cur => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.0} s left", cur.Booster.Kind, cur.Booster.Duration - cur.Booster.PassedTime))
            .ToList();
        if (badges.Count > 0)
        {
            output.WriteLine("boosters: " + string.Join(", ", badges));
        }

        // An object carrying several of the components below prints one line for each.
        foreach (var go in visible)
        {
            var floating = go.GetComponent<TextMesh>();
            if (floating != null)
            {
                output.WriteLine("floating text \"" + floating.text + "\" at " + ScreenPosition(go));
            }
            var rocket = go.GetComponent<RocketController>();
            if (rocket != null)
            {
                output.WriteLine("rocket " + rocket.RocketKind + " at " + ScreenPosition(go));
            }
            var balloon = go.GetComponent<BonusCrateController>();
            if (balloon != null)
            {
                // The first active look wins in the order good, bad, instant; "new" means none of
                // the three is active.
                var look = balloon.GoodBonus.activeSelf ? "good" : balloon.BadBonus.activeSelf ? "bad" : balloon.InstantBonus.activeSelf ? "instant" : "new";
                output.WriteLine("balloon (" + look + ") at " + ScreenPosition(go));
            }
            if (go.GetComponent<ExplosionScript>() != null)
            {
                // An instantiated "ExplosionPeony(Clone)" prints as "ExplosionPeony".
                output.WriteLine("explosion " + go.name.Replace("(Clone)", string.Empty) + " at " + ScreenPosition(go));
            }
            if (go.GetComponent<CoinController>() != null)
            {
                output.WriteLine("coin at " + ScreenPosition(go));
            }
            if (go.GetComponent<SplitExplosionPartController>() != null)
            {
                output.WriteLine("split part at " + ScreenPosition(go));
            }
            if (go.GetComponent<GiftBallController>() != null)
            {
                output.WriteLine("gift ball at " + ScreenPosition(go));
            }
            // Tap hands are matched by name prefix, as the TapHand prefab carries no component to
            // look for.
            if (go.name.StartsWith("TapHand"))
            {
                output.WriteLine("tap hand at " + ScreenPosition(go));
            }
        }
    }

    private static string ScreenPosition(GameObject go)
    {
        // Camera.main is the camera tagged "MainCamera"; the "0" format rounds to whole pixels, so
        // (359.6, 1000.2) prints "(360, 1000)".
        var point = Camera.main.WorldToScreenPoint(go.transform.position);
        return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", point.x, point.y);
    }

    private static bool HasMethod(Type type, string name)
    {
        // Together with the loop, DeclaredOnly checks each class from the component's own type
        // upward and stops before MonoBehaviour, so engine-level methods never match; public and
        // non-public methods both count.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var cur = type; cur != null && cur != typeof(MonoBehaviour); cur = cur.BaseType)
        {
            if (cur.GetMethods(flags).Any(m => m.Name == name && m.GetParameters().Length <= 1))
            {
                return true;
            }
        }
        return false;
    }

    private static void Expect(string[] words, int min, int max)
    {
        // min and max include the command word; "press" passes int.MaxValue as its upper bound.
        if (words.Length < min || words.Length > max)
        {
            throw new CommandException("wrong number of arguments for '" + words[0] + "'; commands: " + Usage);
        }
    }

    private static float Number(string word)
    {
        float value;
        // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
        // whitespace; with the invariant culture "0.5" and "5e-1" parse, while "0,5" fails.
        if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            throw new CommandException("'" + word + "' is not a number");
        }
        return value;
    }

    /// <summary>
    /// Nested and private, so only Commands raises it; Execute prints its message without a stack
    /// trace.
    /// </summary>
    private class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
