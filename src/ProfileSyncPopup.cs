/*
 * Shows two user profiles side by side and runs the confirm action for whichever one is selected.
 * ShowAccountSync fills both cards and stores the actions. Either selection button runs its action
 * and then exits, and every exit clears both actions.
 */
using System;
using UnityEngine;
using TMPro;
using DorvaDex;

public class ProfileSyncPopup : GenericPopup
{
    public static string ResourcePath { get { return "Popups/ProfileSyncPopup"; } }

    [SerializeField] private ProfileSyncBox oldProfileBox;
    [SerializeField] private ProfileSyncBox newProfileBox;
    private Action _oldCallback;
    private Action _newCallback;

    public void ShowAccountSync(ServiceUserData prevUser, Action prevConfirm, ServiceUserData newUser, Action newConfirm)
    {
        oldProfileBox.SetUserData(prevUser);
        newProfileBox.SetUserData(newUser);
        _oldCallback = prevConfirm;
        _newCallback = newConfirm;
    }

    public override void OnClickExit()
    {
        base.OnClickExit();
        _oldCallback = null;
        _newCallback = null;
    }

    public void OnSelectNewProfile()
    {
        // The action must run before OnClickExit, because exit clears the stored actions.
        if (_newCallback != null)
            _newCallback();
        OnClickExit();
    }

    public void OnSelectCurrentProfile()
    {
        if (_oldCallback != null)
            _oldCallback();
        OnClickExit();
    }
}
