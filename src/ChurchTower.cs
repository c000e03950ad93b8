/*
 * A church tower swings its bell at each daybreak and, during the day, lets the player toggle the
 * game's time speed-up, then imposes a cooldown shown by a filling world-space image and a
 * particle effect. Start builds the cooldown indicator, subscribes to the controller's time-of-day
 * and reset events and records the effect's original simulation speed; OnDestroy unsubscribes.
 * Select toggles the speed-up and starts AnimateSpeedUp, which keeps onCooldown set until its
 * timer fills. Reset stops both coroutines, straightens the bell, clears the speed-up and hides
 * the indicator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChurchTower : MonoBehaviour
{
    [Header("Church Bell Variables")] public GameObject churchBell;
    public float speed;
    public float fallOffConstant;
    public float endConditionValue;
    public Vector3 rotation;
    public AnimationCurve rotationSpeedCurve;

    [Header("Church Bell Audio Variables")] public int maxBellRings;

    [Header("Speed Up Variables")] public Image speedUpCooldownInformationObject;
    public Transform speedUpCooldowInformationPosition;
    public float speedUpCooldown;
    public float effectMinSize;
    public float effectMaxScale;
    public AnimationCurve speedUpCurve;
    public AnimationCurve slowDownCurve;
    public Gradient speedUpGradient;
    public Gradient slowDownGradient;

    public ParticleSystem speedUpEffect;
    public float slowDownSimulationMultiplier;
    private float initialSimulationSpeed;
    private bool onCooldown;
    private GameObject timerObject;
    private Image timer;

    private void Start()
    {
        // The indicator is parented to the canvas at the placeholder transform's world position,
        // and that placeholder object is destroyed afterwards because only its position is used.
        timerObject = Instantiate(speedUpCooldownInformationObject).gameObject;
        timer = timerObject.transform.GetChild(0).GetComponent<Image>();
        CanvasController.controller.AddChildToCanvasWorldCenter(timerObject,
            speedUpCooldowInformationPosition.position, false);
        Destroy(speedUpCooldowInformationPosition.gameObject);
        timerObject.SetActive(false);
        GameController.controller.timeChange += TimeOfDayChange;
        GameController.controller.resetTrigger += Reset;
        // This value is captured before AnimateSpeedUp changes it, so a slow-down always scales
        // the original speed rather than one that has already been altered.
        initialSimulationSpeed = speedUpEffect.main.simulationSpeed;
    }

    private void OnDestroy()
    {
        GameController.controller.timeChange -= TimeOfDayChange;
        GameController.controller.resetTrigger -= Reset;
    }

    public bool Select()
    {
        // During the day the method returns false whether or not the toggle ran, and a click
        // during the cooldown does nothing; at any other time it returns true.
        if (GameController.controller.GetTime() == TimeOfDay.Day)
        {
            if (!onCooldown)
            {
                // The new speed-up state is the inverse of the current one. onCooldown is set
                // before the coroutine starts, so a second click in the same frame is ignored.
                var speedUpActive = !GameController.controller.SpeedUpActive();
                onCooldown = true;
                GameController.controller.ActivateTimeSpeedUp(speedUpActive);
                StartCoroutine(AnimateSpeedUp(speedUpActive));
            }

            return false;
        }

        return true;
    }

    private void TimeOfDayChange(bool day, bool lastDay)
    {
        // Only the start of a day rings the bell; lastDay is ignored.
        if (day) StartCoroutine(BellAnimation());
    }

    private void Reset()
    {
        // This also stops AnimateSpeedUp before it can clear onCooldown, so the flag and the
        // indicator must be reset here.
        StopAllCoroutines();
        churchBell.transform.localEulerAngles = Vector3.zero;
        GameController.controller.ResetTimeSpeedUp();
        onCooldown = false;
        timerObject.SetActive(false);
    }

    private IEnumerator BellAnimation()
    {
        var endRotation = rotation;
        var currentSpeed = speed;
        var bellVolume = 1f;
        var rotationDone = false;
        var numberOfBellRings = 0;
        while (!rotationDone)
        {
            // Each pass first checks the target swing: the amplitude is multiplied by
            // -fallOffConstant after every swing. For example, with z 30, falloff 0.5 and end
            // value 4, the swings go to 30, -15, 7.5 and -3.75, then to 0 because 1.875² is below
            // 4. The loop ends only if the falloff is below 1 in magnitude and the end value is
            // positive.
            if (endRotation.sqrMagnitude < endConditionValue)
            {
                endRotation = Vector3.zero;
                rotationDone = true;
            }

            var startRotation = churchBell.transform.localEulerAngles;
            // currentSpeed is the length in seconds of each swing and stays fixed for the whole
            // animation.
            for (var t = 0f; t < 1; t += UnityEngine.Time.deltaTime / currentSpeed)
            {
                // LerpAngle takes the shortest way around, which is needed because
                // localEulerAngles reads back in the 0 to 360 range (e.g. -15 reads as 345).
                var tWeighted = rotationSpeedCurve.Evaluate(t);
                churchBell.transform.localEulerAngles = new Vector3(
                    Mathf.LerpAngle(startRotation.x, endRotation.x, tWeighted),
                    Mathf.LerpAngle(startRotation.y, endRotation.y, tWeighted),
                    Mathf.LerpAngle(startRotation.z, endRotation.z, tWeighted));
                yield return null;
            }

            endRotation *= -1 * fallOffConstant;
            // A ring plays at the end of each swing for at most maxBellRings swings, and its
            // volume falls by the same factor as the swing: 1, 0.5, 0.25 for a falloff of 0.5.
            if (numberOfBellRings < maxBellRings)
            {
                AudioHandler.handler.PlayChurchBellSound(transform.position, bellVolume);
                numberOfBellRings++;
                bellVolume *= fallOffConstant;
            }
        }
    }

    private IEnumerator AnimateSpeedUp(bool speedUpActive)
    {
        timerObject.SetActive(true);
        timer.fillAmount = 0f;
        speedUpEffect.gameObject.SetActive(true);

        var mainModule = speedUpEffect.main;
        var sizeOverLifeTimeModule = speedUpEffect.sizeOverLifetime;
        var colorLifetimeModule = speedUpEffect.colorOverLifetime;
        if (speedUpActive)
        {
            mainModule.simulationSpeed = initialSimulationSpeed;
            mainModule.startSize = effectMinSize;
            sizeOverLifeTimeModule.size = new ParticleSystem.MinMaxCurve(effectMaxScale, speedUpCurve);
            colorLifetimeModule.color = speedUpGradient;
        }
        else
        {
            // A slow-down runs the particles at slowDownSimulationMultiplier times their original
            // speed and uses its own size curve and gradient.
            mainModule.simulationSpeed = slowDownSimulationMultiplier * initialSimulationSpeed;
            mainModule.startSize = effectMinSize;
            sizeOverLifeTimeModule.size = new ParticleSystem.MinMaxCurve(effectMaxScale, slowDownCurve);
            colorLifetimeModule.color = slowDownGradient;
        }

        AudioHandler.handler.PlayTimeSpeedSound(speedUpActive, transform.position);
        speedUpEffect.Play();

        // Dividing by timeScale turns scaled frame time back into real time, so with timeScale 2
        // and a 10 s cooldown the indicator still fills in about 10 real seconds.
        for (var t = 0f; t < 1; t += UnityEngine.Time.deltaTime / UnityEngine.Time.timeScale / speedUpCooldown)
        {
            timer.fillAmount = t;
            yield return null;
        }

        // The cooldown is released only here or in Reset.
        onCooldown = false;
        timerObject.SetActive(false);
        speedUpEffect.gameObject.SetActive(false);
    }
}
