/*
 * Loading bar fed by two progress messages, init and asset loading, each worth half the bar. It
 * cycles status texts from a random starting point every messageDelay seconds, shows itself on any
 * progress message and hides once the fill reaches 1.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class InitProgressBar : MonoBehaviour {

    public Image progress;
    public TextMeshProUGUI progressText;

    private int lastVal;

    [SerializeField] private string[] messages;

    // Delay between messages (seconds)
    [SerializeField] private float messageDelay = 2.0f;
    private int messageIndex = -1;
    private float messageTimer = 0;

    private float initProgress = 0;
    private float assetProgress = 0;
    /// <summary>
    /// Each 0–100 percentage is scaled into its share: init 60 gives 0.3 and asset 40 gives 0.2, so
    /// the fill is 0.5.
    /// </summary>
    private float kInitProgressRatio = 0.5f;
    private float kAssetProgressRatio = 0.5f;

    private void Awake()
    {
        // Update increments before it shows anything, so the first text shown is the one after
        // this random index.
        messageIndex = Random.Range(0, messages.Length);
        progress.fillAmount = 0;
        Messenger<int>.AddListener("INIT_PROGRESS", OnInitUpdate);
        Messenger<int>.AddListener("ASSET_LOADING_PROGRESS", OnAssetUpdate);
    }

    /// <summary>
    /// Undoes the registrations made in Awake.
    /// </summary>
    private void OnDisable()
    {
        Messenger<int>.RemoveListener("INIT_PROGRESS", OnInitUpdate);
        Messenger<int>.RemoveListener("ASSET_LOADING_PROGRESS", OnAssetUpdate);
    }

    private void OnInitUpdate(int val)
    {
        lastVal = val;
        gameObject.SetActive(true);

        initProgress = ((float)val / 100.0f) * kInitProgressRatio;
    }

    private void OnAssetUpdate(int progress)
    {
        gameObject.SetActive(true);
        assetProgress = ((float)progress / 100.0f) * kAssetProgressRatio;
    }

    private void Update ()
    {
		// Change status texts
        if (messageTimer <= 0)
        {
            messageIndex++;
            if (messageIndex >= messages.Length) messageIndex = 0;
            progressText.text = messages[messageIndex];
            messageTimer = messageDelay;
        }
        messageTimer -= Time.deltaTime;

        progress.fillAmount = initProgress + assetProgress;

        // Once both phases report 100 the fill reaches 1 and the bar deactivates itself.
        if (progress.fillAmount >= 1)
        {
            gameObject.SetActive(false);
        }
	}
}
