/*
 * Runs the tap-to-light-the-fire intro. Each tap increments tapCount, which drives both animators,
 * scales the ember burst and selects the sound. Each tap also restarts an idle countdown that
 * Update uses to show a pointer hint. Start waits for the audio manager before playing music.
 * MarkIntroComplete sets the flag that IntroComplete exposes and fades the audio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using TMPro;
using DorvaDex;

public class IntroController : SynapseBehaviourSingleton<IntroController>
{
    [SerializeField] private Animator animator;
    [SerializeField] private Material BGMaterial;
    [SerializeField] private Animator fireAnimator;
    [SerializeField] private ParticleSystem TapEmbers;
    [SerializeField] private ParticleSystem TapGlow;
    [SerializeField] private ParticleSystem flame;
    [SerializeField] private GameObject frontLog;
    [SerializeField] private TextMeshProUGUI helperText;
    [SerializeField] private Animator helperTextAnimator;
    [SerializeField] private SpriteRenderer pointer;

    float alpha;
    bool textup;
    bool endedIntro = false;

    int tapCount;
    bool introComplete = false;

    /// <summary>
    /// Seconds left before the idle hint appears; Update counts it down and EndHelperText refills
    /// it.
    /// </summary>
    float timeLeft = 8;

    public bool IntroComplete { get { return introComplete; } }

    protected override void OnAwake()
    {
        tapCount = 0;
        BGMaterial.SetInt("_transition", 1);
        endedIntro = false;
        // The alpha field has not been assigned yet and is 0, so the helper text starts
        // transparent.
        helperText.color = new Color(255f, 255f, 255f, alpha);
        // Ping-pongs the helper text to y 150 and back every 2 seconds with no end. The tween
        // lives on the text's object, so iTween.Stop(gameObject) in OnTap leaves it running.
        iTween.MoveTo(helperText.gameObject, iTween.Hash("y", 150, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
    }

    IEnumerator Start()
    {
        // Polls once per frame until the audio manager exists and reports Started; PlayMusic is
        // not called before then.
        while (Managers.Audio == null || Managers.Audio.Status != TManagerStatus.Started)
            yield return null;

        Managers.Audio.PlayMusic("castaway_intro_theme");
    }

    public void OnTap()
    {
        EndHelperText();
        // Stops the previous flame-rotation ValueTo, which runs on this object, so rapid taps
        // restart it from -40.
        iTween.Stop(gameObject);
        textup = false;
        helperTextAnimator.SetBool("showText", false);

        tapCount++;
        iTween.PunchScale(frontLog, iTween.Hash("amount", new Vector3(0.2f, 0.2f, 1f), "time", 0.3f));
        // The burst grows with the tap count: tap 1 emits 2 embers, tap 5 emits 10.
        TapEmbers.Emit(2 * tapCount);
        TapGlow.Emit(1);
        iTween.PunchScale(flame.gameObject, iTween.Hash("amount", new Vector3(1.5f, 1.5f, 1f), "time", 0.3f));
        // Calls flameOnUpdateCallBack by name with values from -40 to 0 over 0.4 seconds,
        // unwinding the flame tilt.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", -40f,
            "to", 0f,
            "time", 0.4f,
            "onupdatetarget", gameObject,
            "onupdate", "flameOnUpdateCallBack"
            ));

        animator.SetInteger("taps", tapCount);
        fireAnimator.SetInteger("taps", tapCount);

        // Tap 1 plays the intro click, tap 2 plays the light sound, and every later tap plays the
        // plain click.
        if (tapCount < 2)
            Managers.Audio.PlaySound("SFX/fire_click_intro");
        else if (tapCount > 1 && tapCount < 3)
            Managers.Audio.PlaySound("SFX/fire_light_intro");
        else
            Managers.Audio.PlaySound("SFX/fire_click");

        // EndHelperText has already set the timer to about 8 seconds; the eighth tap raises it to
        // 10.
        if (tapCount == 8)
            timeLeft = 10;

        if (tapCount > 9 && !endedIntro)
        {
            endedIntro = true;
        }
    }

    public void MarkIntroComplete()
    {
        introComplete = true;
        Managers.Audio.DoFade();
    }

    public void flameOnUpdateCallBack(float newValue)
    {
        // startRotation is in radians, so -40 degrees becomes about -0.698.
        flame.startRotation = Mathf.Deg2Rad * newValue;
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        // The hint appears only if fewer than 10 taps were made and it is not already up.
        if (timeLeft < 0 && tapCount < 10 && !textup)
            StartHelperText();

        if (timeLeft > 0 && tapCount >= 10 && textup)
        {
            EndHelperText();
        }
    }

    void EndHelperText()
    {
        // Adding this frame's deltaTime offsets the subtraction Update makes, so the countdown
        // starts from a full 8 seconds.
        timeLeft = Time.deltaTime + 8;
        textup = false;
        pointer.color = Color.clear;
    }

    void StartHelperText()
    {
        textup = true;
        pointer.color = Color.white;
    }
}
