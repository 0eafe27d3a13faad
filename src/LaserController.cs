/*
 * Runs a timed auto-fire laser while the component is enabled. After a random delay it picks a
 * target, spawns a beam and a hit effect toward it, plays the sound and then destroys the target.
 * Balloons carrying bad boosters come before rockets, and only objects above MinHeight are
 * considered.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class LaserController : MonoBehaviour
{

    public GameObject BeamPrefab;
    public GameObject HitEffectPrefab;
    public float MinHeight = -5;
    public float FireRateInSecondsMin = 1;
    public float FireRateInSecondsMax = 3;
    public AudioClip LaserSound;



    private BeamData _beamData;

    void Awake()
    {
        _beamData = GetComponent<BeamData>();
    }

    void OnEnable()
    {
        // The routine is started and stopped by name, so disabling ends the loop and enabling
        // starts a fresh one.
        StartCoroutine("FireRoutine");
    }

    void OnDisable()
    {
        StopCoroutine("FireRoutine");
    }

    private IEnumerator FireRoutine()
    {
        while (true)
        {
            //wait until next fire rate
            float delay = Random.Range(FireRateInSecondsMin, FireRateInSecondsMax);
            yield return new WaitForSeconds(delay);


            var target = GetRandomTarget();
            if (target != null)
            {
                //  fire at target
                Quaternion directionRotation = Quaternion.LookRotation(target.transform.position - transform.position);
                // This component's own BeamData gets a new random color and is handed to Init on
                // both spawned objects, so the beam and its hit effect match.
                _beamData.BeamColor = Constants.GetRandomExplosionColor();
                var beam = Instantiate(BeamPrefab, transform.position, directionRotation);

                beam.GetComponent<BeamData>().Init(_beamData);
                beam.GetComponentInChildren<BeamLine>().Target = target.transform.position;

                var hitEffect = Instantiate(HitEffectPrefab, target.transform.position, Quaternion.identity);
                hitEffect.GetComponent<BeamData>().Init(_beamData);

                SoundManager.Instance.PlayLaser(LaserSound);
            }

            // A null target matches neither type check, so a round without a target only waits
            // again.
            if (target is RocketController)
            {
                ((RocketController) target).Explode(destroyedByPlayer: true, ignoreScore: false);
            }
            else if (target is BonusCrateController)
            {
                ((BonusCrateController) target).DestroyedByLaser();
            }
        }
    }


    private MonoBehaviour GetRandomTarget()
    {
        // Rockets are used only when no balloon with a bad booster is above MinHeight, and one of
        // the candidates is chosen uniformly. The query is deferred, so Any, Count and ElementAt
        // each evaluate it again.
        var targets = GameLevel.Instance.FloatingBonusBalloons
                               .Where(cur => cur.transform.position.y > MinHeight && Booster.IsBadBooster(cur.BoosterKind)).OfType<MonoBehaviour>();

        if (!targets.Any())
        {
            targets = GameLevel.Instance.ActiveRockets
                               .Where(cur => cur.transform.position.y > MinHeight).OfType<MonoBehaviour>();
        }

        if (targets.Any())
        {
            return targets.ElementAt(Random.Range(0, targets.Count()));
        }

        return null;
    }
}
