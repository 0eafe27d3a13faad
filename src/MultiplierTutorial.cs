/*
 * Starts at once and, for rockets the player destroys, floats a multiplier label at the explosion:
 * 1x, 2x with a blue orb, or 3x with a red orb, growing larger with the area. Each area shows at
 * most three labels. The tutorial ends once all three areas have reached three hits.
 */
using UnityEngine;

public class MultiplierTutorial : Tutorial
{
    protected override string TutorialID
    {
        get { return Constants.PlayerPrefTutorialMultiplierAndScore; }
    }

    private const int MaxShowPerAreaCount = 3;

    private int _noneAreaCount;
    private int _lowAreaCount;
    private int _highAreaCount;

    
    protected override void OnInit()
    {
        EventManager.RocketDestroyed.AttachHandler(RocketDestroyed_Event, HandlerPriority.Normal);
        BeginTutorial();
    }

    protected override void OnTutorialEnded()
    {
        EventManager.RocketDestroyed.DetachHandler(RocketDestroyed_Event);
    }

    private void RocketDestroyed_Event(
        object sender,
        RocketDestroyedEventArgs e)
    {
        if (!e.DestroyedByPlayer)
        {
            return;
        }

        var shouldShow = false;
        
        var multiplierText = string.Empty;
        var orb = string.Empty;
        var textSize = 1f;

        // The area is chosen from the explosion height alone.
        var area = ScoreManager.GetExplosionArea(e.Position.y);

        if (area == ExplosionAreaKind.None)
        {
            shouldShow = _noneAreaCount < MaxShowPerAreaCount;
            multiplierText = "1x";
            // Counts keep rising past the cap, so only the first three hits per area show a label.
            // For example, the third None hit sees 2 < 3 and shows; the fourth sees 3 and does
            // not.
            ++_noneAreaCount;
        }
        else if (area == ExplosionAreaKind.Low)
        {
            shouldShow = _lowAreaCount < MaxShowPerAreaCount;
            multiplierText = "2x";
            orb = "BlueOrb";
            textSize = 1.5f;
            ++_lowAreaCount;
        }
        else if (area == ExplosionAreaKind.High)
        {
            shouldShow = _highAreaCount < MaxShowPerAreaCount;
            multiplierText = "3x";
            orb = "RedOrb";
            textSize = 2f;
            ++_highAreaCount;
        }

        if (shouldShow)
        {
            var floatingText =
                UnityEngine.Object.Instantiate(TutorialManager.Instance.FloatingText,
                    e.Position,
                    Quaternion.identity);

            floatingText.GetComponent<FloatingTextController>().SetText(multiplierText);
            floatingText.GetComponent<FloatingTextController>().SetSize(textSize);
            
            if (orb != string.Empty)
            {
                // Orbs are looked up under the first child of the spawned text; the None area has
                // no orb.
                floatingText.transform.GetChild(0).Find(orb).gameObject.SetActive(true);
            }
        }

        if (_lowAreaCount  >= MaxShowPerAreaCount &&
            _highAreaCount >= MaxShowPerAreaCount &&
            _noneAreaCount >= MaxShowPerAreaCount)
        {
            EndTutorial();
        }
    }
}
