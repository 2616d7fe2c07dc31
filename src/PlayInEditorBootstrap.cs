/*
 * On Start, marks play-in-editor bootstrapping as active and loads the BootLoader scene; the
 * static properties carry a scene name, a screen, a mission and test unit values for other code to
 * read.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


public class PlayInEditorBootstrap : MonoBehaviour
{
    private const string kEditorPref_PlayInEditorBootstrapScene = "EditorPref_BootstrapScene";
    private const string kEditorPref_PlayInEditorBootstrapTScreen = "EditorPref_BootstrapTScreen";

    private static bool isActive = false;
    public static bool IsActive { get { return isActive; } }

    public static string SceneNameToLoad { get; set; }
    public static TScreen TScreenToLoad { get; set; }

    public static int MissionID { get; set; }
    public static int TestUnitID { get; set; }
    public static int TestUnitCount { get; set; }

    private IEnumerator Start()
    {
        isActive = true;
        SceneManager.LoadScene("BootLoader");
        yield return null;
    }
}
