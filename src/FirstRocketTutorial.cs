/*
 * Teaches the first tap by flying one pooled rocket in an endless circle the first time the game
 * enters Playing. A tap hand appears if the rocket survives five seconds. Destroying the rocket
 * kills its tween, returns it to the pool, removes the hand, marks the event as the tutorial's and
 * ends the tutorial.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class FirstRocketTutorial : Tutorial
{
    protected override string TutorialID
    {
        get { return Constants.PlayerPrefTutorialFirstRocket; }
    }

    private Sequence _tweenSequence;
    private GameObject _rocket;
    private GameObject _tapHand;

    protected override void OnTutorialEnded()
    {
        EventManager.RocketDestroyed.DetachHandler(RocketDestroyed_Event);
        EventManager.GameStateChanged.DetachHandler(GameStateChanged_Event);
    }

    protected override void OnInit()
    {
        EventManager.RocketDestroyed.AttachHandler(RocketDestroyed_Event, HandlerPriority.Early);
        EventManager.GameStateChanged.AttachHandler(GameStateChanged_Event, HandlerPriority.Early);
    }

    private void GameStateChanged_Event(object sender, ValueChangedEventArgs<GameState> e)
    {
        if (e.New == GameState.Playing)
        {
            BeginTutorial();
            SpawnRocket();

            // Detached after the first Playing change so only one tutorial rocket is ever spawned.
            EventManager.GameStateChanged.DetachHandler(GameStateChanged_Event);
        }
    }

    private void SpawnRocket()
    {
        var spawnLine = GameManager.Instance.SpawnLines[0];
        // Starts at x 0 on the first spawn line, keeping that line's height and depth.
        var startPosition = new Vector3(0, spawnLine.Start.y, spawnLine.Start.z);

        _rocket = ObjectPoolManager.GetPool("Rocket").GetPooledObject();
        _rocket.transform.position = startPosition;

        var rocketController = _rocket.GetComponent<RocketController>();

        rocketController.InitRotation();

        // Some cycle points
        var zDepth = startPosition.z;

        // All circle points share the spawn depth, so the path stays in one plane.
        var circlePoints = new[]
        {
            new Vector3( 1.372384f, -0.8617116f, zDepth),
            new Vector3( 1.450966f,  0.7374502f, zDepth),
            new Vector3( 0.02124582f,  1.397329f, zDepth),
            new Vector3(-1.335534f,  0.8167371f, zDepth),
            new Vector3(-1.358867f, -0.710054f, zDepth),
            new Vector3(0f, -1.36f, zDepth)
        };

        var firstCirclePoint = circlePoints.First();

        // The intro rises from 4 units below the first circle point up to that point, so the loop
        // starts where the intro ends.
        var circlePointsWithIntro = new[]
        {
            new Vector3(startPosition.x, firstCirclePoint.y - 4, firstCirclePoint.z),
            firstCirclePoint
        };

        const float pathDuration = 2.5f;
        const float cycleDuration = 1f;
        // 10000 one-second loops keep the rocket circling for about 2.8 hours unless it is
        // destroyed.
        const int cycleLoops = 10000;

        // SetOptions(true) closes the circle path so each loop flows back into its first point.
        // SetLookAt turns the rocket along its path.
        _tweenSequence = DOTween.Sequence()
            //This path interpolate from the start position to the first cycle point
            .Append(_rocket.transform.DOPath(circlePointsWithIntro, pathDuration, PathType.CatmullRom)
                .SetEase(Ease.InSine).SetLookAt(.001f))
            // This path will create the cycle
            .Append(_rocket.transform.DOPath(circlePoints, cycleDuration, PathType.CatmullRom)
                .SetLoops(cycleLoops).SetEase(Ease.Linear).SetOptions(true).SetLookAt(.001f));

        _rocket.SetActive(true);

        StartCoroutine(ShowTapHandRoutine());
    }

    IEnumerator ShowTapHandRoutine()
    {
        // The hand appears only if the rocket survives 5 seconds. If it is destroyed sooner,
        // StopAllCoroutines cancels this wait.
        yield return new WaitForSeconds(5f);
        _tapHand = UnityEngine.Object.Instantiate(TutorialManager.Instance.TapHand, new Vector3(0, 1), Quaternion.identity);
    }

    private void RocketDestroyed_Event(object sender, RocketDestroyedEventArgs e)
    {
        StopAllCoroutines();
        
        _tweenSequence.Kill();

        // The tween is killed before the rocket goes back to the pool, so it no longer moves the
        // pooled object.
        ObjectPoolManager.ReturnToPool(_rocket);

        if (_tapHand != null)
        {
            UnityEngine.Object.Destroy(_tapHand);
        }

        // Flags the event for other RocketDestroyed handlers that read IsTutorialRocket.
        e.IsTutorialRocket = true;

        EndTutorial();
    }
}
