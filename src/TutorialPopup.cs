/*
 * Shows one tutorial line at a time: the speaker sprite, a speech balloon with the message, a
 * dimming shadow, and an optional pointer that follows a scene object found by path. The manager
 * calls Initialize for each line. Initialize registers the pointed object with the custom input
 * module, which calls RestrictedInputActivated. OnExit returns control to the manager's
 * ContinueContextualTutorial and hides the popup once no further line is shown. World map
 * scrolling is switched off while the popup is enabled.
 */
using System.Collections;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalveLor;

public class TutorialPopup : UIBehaviour
{
    /// <summary>
    /// Shadow alpha reached by FadeShadowIn and started from by FadeShadowOut.
    /// </summary>
    private const float kShadowAlpha = 0.65f;

    [SerializeField] private Image shadow;
    [SerializeField] private UnitSprite characterSprite;
    [SerializeField] private TextMeshProUGUI textLabel;
    [SerializeField] private Image speechBalloon;
    [SerializeField] private Sprite characterSpeechBubble;
    [SerializeField] private Sprite speechBubble;
    [SerializeField] private Transform pointer;

    private CustomStandaloneInputModule input
    { 
        get
        {
            return EventSystem.current == null ? null : EventSystem.current.currentInputModule as CustomStandaloneInputModule;
        }
    }

    private string _tutorialID;


    #region Unity Lifecycle

    protected override void Awake()
    {
        base.Awake();
        shadow.gameObject.SetActive(false);
        // Starting at zero alpha makes the first line with a character fade the shadow in, since
        // Initialize checks for alpha below 0.1.
        shadow.color = shadow.color.WithAlpha(0f);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SynapseBehaviourSingleton<WorldMapController>.Instance.EnableScrollingInput(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Checked because the map controller may already be gone when the popup is disabled during
        // teardown.
        if (SynapseBehaviourSingleton<WorldMapController>.Instance != null)
        {
            SynapseBehaviourSingleton<WorldMapController>.Instance.EnableScrollingInput(true);
        }
    }

    #endregion

    /// <summary>
    /// Sound and sprite reload only when the speaker changes; it is reset to null after a line with
    /// no speaker and on exit, so the next speaker always reloads.
    /// </summary>
    private string prevCharacter = string.Empty;

    private bool bRestrictedInputActivated = false;
    private GameObject pointTo = null;
    private IEnumerator pointerCoroutine;

    public void Initialize(ISpeechLine line, string tutorialID)
    {
        _tutorialID = tutorialID;
        // Stays false until a tap or a tap on the restricted target arrives.
        readyToAdvance = false;
        gameObject.SetActive(true);
        // Start time for the 0.5 second guard used by OnTap and OnExit.
        startTime = Time.time;

        if (string.IsNullOrEmpty(line.Character))
        {
            prevCharacter = null;
            characterSprite.gameObject.SetActive(false);
            speechBalloon.sprite = speechBubble;

            if (shadow.color.a > 0f) FadeShadowOut();
        }
        else
        {
            if (shadow.color.a < 0.1f) FadeShadowIn();
            speechBalloon.sprite = characterSpeechBubble;

            if (prevCharacter != line.Character)
            {
                prevCharacter = line.Character;

                if (line.Sound != string.Empty)
                    Managers.Audio.PlaySound("SFX/" + line.Sound);

                // Turning the object off and on re-runs its enable handling before the new
                // character is loaded.
                characterSprite.gameObject.SetActive(false);
                characterSprite.gameObject.SetActive(true);
                characterSprite.Load(line.Character, 2000);
                characterSprite.SetLayer("Tutorial", 10);
            }
        }

        if (line.Character == "hugo")
            speechBalloon.rectTransform.anchoredPosition = new Vector2(0, 350);
        else
            speechBalloon.rectTransform.anchoredPosition = new Vector2(0, 500);


        // Hides the pointer and stops the previous follow coroutine before any new target is
        // tracked.
        pointer.gameObject.SetActive(false);
        if (pointerCoroutine != null)
            StopCoroutine(pointerCoroutine);
        
        // Only paths starting with '/' are followed.
        if (!string.IsNullOrEmpty(line.PointTo) && line.PointTo.StartsWith("/"))
        {
            pointerCoroutine = SetUpPointer(line.PointTo, line.PointToOffset);
            StartCoroutine(pointerCoroutine);
        }

        textLabel.text = line.Message;

        // Read before the balloon's visibility changes: a balloon that was hidden gets a larger
        // punch (0.5 over 1s) than one already shown (0.15 over 0.5s).
        var autoPopIn = !speechBalloon.gameObject.activeSelf;
        speechBalloon.gameObject.SetActive(!string.IsNullOrEmpty(line.Message));

        if (autoPopIn)
        {
            iTween.PunchScale(speechBalloon.gameObject, Vector3.one * 0.5f, 1f);
        }
        else
        {
            iTween.PunchScale(speechBalloon.gameObject, Vector3.one * 0.15f, 0.5f);
        }

        // PointTo is usually still null here because SetUpPointer finds its target on later
        // frames; the manager re-sends it every frame.
        CustomStandaloneInputModule.current.SetRestrictedInput(PointTo, RestrictedInputActivated);
    }

    private void RestrictedInputActivated()
    {
        // Taps on the target are ignored while quests do not allow speech to advance.
        if (Managers.Quests.IsAbleToAdvanceSpeech())
        {
            pointTo = null;
            readyToAdvance = true;
            CustomStandaloneInputModule.current.SetRestrictedInput(null, null);
        }
    }

    public GameObject PointTo { get { return pointTo; } }
    
    /// <summary>
    /// Searches for the target each frame for up to 3 seconds and gives up with the pointer hidden.
    /// It then scrolls an enclosing ScrollRect to the target. The pointer is mirrored to face
    /// inward near the right or bottom edge; for example, with a 1080-pixel-wide screen, a local x
    /// above 540 - 300 = 240 flips it.
    /// </summary>
    private IEnumerator SetUpPointer(string pointToPath, Vector2 offset)
    {
        while (true)
        {
            screenOrientationChangeDetected = false;

            var startTime = Time.time;
            pointTo = null;
            while (pointTo == null)
            {
                if (Time.time - startTime > 3)
                {
                    yield break;
                }

                pointTo = GameObject.Find(pointToPath);
                yield return null;
            }

            var scrollRect = pointTo.GetComponentInParent<ScrollRect>();
            if (scrollRect != null) scrollRect.ScrollToTransform(pointTo.transform);

            pointer.gameObject.SetActive(true);

            var tooCloseDistance = 300f;

            var anchor = pointTo.transform;
            pointer.position = anchor.position;
            pointer.localScale = new Vector3(
                pointer.localPosition.x > Screen.width * 0.5 - tooCloseDistance ? -1 : 1,
                pointer.localPosition.y < Screen.height * -0.5 + tooCloseDistance ? -1 : 1,
                1);

            while (true)
            {
                if (anchor == null)
                {
                    //The object we're pointing to has been destroyed
                    //We'll wait a frame and then try to find it again
                    yield return null;
                    break;
                }

                if (screenOrientationChangeDetected)
                {
                    screenOrientationChangeDetected = false;
                    // On a size change the world map re-centres on the target, but only if the
                    // target sits under the map.
                    if (pointTo.transform.IsDescendant(SynapseBehaviourSingleton<WorldMapController>.Instance.transform))
                    {
                        SynapseBehaviourSingleton<WorldMapController>.Instance.OnTranslateToTransform(pointTo.transform);
                    }
                }
                
                // The balloon is placed in the opposite half of the screen from the pointer.
                if (pointer.transform.localPosition.y > 0)
                {
                    speechBalloon.rectTransform.anchoredPosition = new Vector2(0, -500);
                }
                else
                {
                    speechBalloon.rectTransform.anchoredPosition = new Vector2(0, 500);
                }

                // The pointer follows the anchor every frame, including the line's offset.
                pointer.position = anchor.position + new Vector3(offset.x, offset.y, 0);
                yield return null;
            }
        }
    }

    private bool screenOrientationChangeDetected;

    protected override void OnRectTransformDimensionsChange()
    {
        // Any change to the rect's size sets this flag, not only a rotation.
        screenOrientationChangeDetected = true;
    }
    
    private float startTime = float.NegativeInfinity;
    private bool readyToAdvance = true;
    public bool ReadyToAdvance { get { return readyToAdvance; } }

    public void OnTap()
    {
        // Taps count only while the shadow is visible and at least 0.5 seconds after the line
        // appeared.
        if (shadow.color.a > 0f && Time.time - startTime > 0.5f)
        {
            readyToAdvance = true;
        }
    }

    public void OnExit()
    {
        // Calls within 0.5 seconds of Initialize are ignored, so an end requirement that is
        // already met is retried by the manager on a later frame.
        if (Time.time - startTime < 0.5f) return;

        pointTo = null;

        // Hides the popup only when the manager reports no further line to show.
        if (!Managers.Tutorial.ContinueContextualTutorial())
        {
            prevCharacter = null;
            gameObject.SetActive(false);
        }
    }

    public void FadeShadowIn()
    {
        shadow.gameObject.SetActive(true);
        // iTween calls FadeUpdate by name each frame, moving alpha from 0 to 0.65 over 0.4
        // seconds.
        iTween.ValueTo(gameObject, iTween.Hash(
            "to", kShadowAlpha,
            "from", 0f,
            "time", 0.4f,
            "onupdate", "FadeUpdate",
            "onupdatetarget", gameObject));
    }

    public void FadeShadowOut()
    {
        if (characterSprite != null && characterSprite.gameObject != null)
        {
            Animator a = characterSprite.gameObject.GetComponentInChildren<Animator>();
            if (a != null)
            {
                // Plays the character's exit animation, if it has an animator, before the shadow
                // fades out.
                a.SetTrigger("out");
            }
        }

        // After fading the shadow out, ShadowOff deactivates its object.
        iTween.ValueTo(gameObject, iTween.Hash(
            "to", 0f,
            "from", kShadowAlpha,
            "time", 0.4f,
            "onupdate", "FadeUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "ShadowOff",
            "oncompletetarget", gameObject));
    }

    public void ShadowOff()
    {
        shadow.gameObject.SetActive(false);
    }

    public void FadeUpdate(float f)
    {
        shadow.color = shadow.color.WithAlpha(f);
    }
    
    /// <summary>
    /// Acts only when the given id matches the shown tutorial; it hides the popup directly without
    /// calling the manager, so the manager's active tutorial is left as it is.
    /// </summary>
    public bool TryClear(string id)
    {
        if (id != _tutorialID) return false;

        pointTo = null;
        readyToAdvance = true;
        CustomStandaloneInputModule.current.SetRestrictedInput(null, null);
        StopAllCoroutines();
        gameObject.SetActive(false);

        return true;
    }
}
