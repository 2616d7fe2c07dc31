/*
 * Greys out or hides a UI element until a hero-count requirement is met. The element re-checks its
 * lock state when enabled, at Start, and whenever the mission or ascension update messages arrive.
 * Each check schedules Show or Hide 0.1 seconds later. The component registers itself with the
 * tutorial manager when constructed and unregisters in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FeatureLock : MonoBehaviour
{
    [SerializeField] private string contextualTutorialName;
    /// <summary>
    /// Only tested for null; when it is unassigned, a locked element is deactivated outright
    /// instead of being greyed.
    /// </summary>
    [SerializeField] private GameObject lockIcon;

    public int ascensionLevelRequirement;
    public int missionLevelRequirement;
    public int numHeroRequirement;

    private FeatureLock() { if (Managers.Tutorial != null) { Managers.Tutorial.AddFeatureLock(this); } }

    public bool IsUnlocked
    {
        get
        {
            int missionLevel = 1;
            int ascensionLevel = 1;
            int heroCount = Managers.Hero.GetHeroCount();
            // The last clause is equivalent to heroCount >= numHeroRequirement, so a requirement
            // of 3 passes with exactly 3 heroes.
            return missionLevel >= missionLevelRequirement
                   && ascensionLevel >= ascensionLevelRequirement
                   && !(heroCount < numHeroRequirement);
        }
    }


    void Start()
    {
        Refresh();

        // These listeners stay registered while the object is inactive and are removed only in
        // OnDestroy.
        Messenger.AddListener("MISSION_DATA_UPDATED", Refresh);
        Messenger.AddListener("ASCENSION_UPDATED", Refresh);
    }

    void OnDestroy()
    {
        Managers.Tutorial.RemoveFeatureLock(this);

        Messenger.RemoveListener("MISSION_DATA_UPDATED", Refresh);
        Messenger.RemoveListener("ASCENSION_UPDATED", Refresh);
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (gameObject == null)
        {
            return;
        }

        if (IsUnlocked)
        {
            // Invoke looks the method up by its name string, so renaming Show or Hide silently
            // breaks the lock.
            Invoke("Show", 0.1f);
        }
        else
        {
            Invoke("Hide", 0.1f);
        }
    }

    private void Hide()
    {
        if (lockIcon == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Do a whole bunch of hide stuff
            GetComponent<Image>().color = Color.grey;
            GetComponent<Button>().enabled = false;

            // Iterating a Transform visits only direct children, so grandchildren keep their
            // colour.
            foreach (Transform child in transform)
            {
                Image img = child.GetComponent<Image>();
                if (img != null)
                {
                    img.color = Color.grey;
                }

                TextMeshProUGUI text = child.GetComponent<TextMeshProUGUI>();
                if (text != null)
                {
                    text.color = Color.grey;
                }
            }
        }
    }

    private void Show()
    {
        if (lockIcon == null)
        {
            gameObject.SetActive(true);
        }
        else
        {
            // Do a whole bunch of show stuff
            GetComponent<Image>().color = Color.white;
            GetComponent<Button>().enabled = true;

            // Mirrors Hide, resetting the same direct children to white.
            foreach (Transform child in transform)
            {
                Image img = child.GetComponent<Image>();
                if (img != null)
                {
                    img.color = Color.white;
                }

                TextMeshProUGUI text = child.GetComponent<TextMeshProUGUI>();
                if (text != null)
                {
                    text.color = Color.white;
                }
            }
        }
    }
}
