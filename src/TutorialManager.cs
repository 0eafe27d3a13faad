/*
 * Holds the tutorial instances and the prefabs they spawn. It initialises each tutorial in Awake
 * and reports whether a given tutorial type is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance { get; private set; }

    public GameObject TapHand;
    public GameObject FloatingText;

    List<Tutorial> _tutorials;

    private void Awake()
    {
        Instance = this;

        _tutorials = new List<Tutorial>
        {
            new RocketSplitterTutorial(),
            new MultiplierTutorial(),
            new FirstRocketTutorial()
        };

        foreach (var tutorial in _tutorials)
        {
            tutorial.Init();
        }
    }

    public bool IsActive<T>()
        where T : Tutorial
    {
        // Returns false when no tutorial of that type is registered.
        var tutorial = _tutorials.OfType<T>().FirstOrDefault();

        return tutorial != null && tutorial.IsActive;
    }
}
