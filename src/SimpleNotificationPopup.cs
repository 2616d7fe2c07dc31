using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using CalveLor;

public class SimpleNotificationPopup : AbstractNotificationPopup
{
    private GameNotification current;
    private float width = 400f;
    private float height = 40f;

    // IEnumerator Show ( Notification n ) : Shows the notification. This
    // method is expected to wait until the notification has been completely
    // shown to the user; the notification loop waits for this method to
    // complete before showing the next notification.
    public override IEnumerator Show(GameNotification notification)
    {
        current = notification;
        yield return new WaitForSeconds(DisplayTime);
        // A tap may already have cleared current, so it is cleared here only if it still refers to
        // this notification.
        if ( current == notification )
        {
            current = null;
        }
    }

    // bool isShowable ( Notification n ) : Returns whether the notification can 
    // be shown to the user. This is checked before the element is dequeued.
    // If the method reports that the notification is not showable, the
    // dispatcher will check again during the next frame.
    public override bool IsShowable ( GameNotification notification )
    {
        return true;
    }

    private void OnGUI()
    {
        if ( current == null )
        {
            return;
        }
        // Centred 400x40 strip at the top; on a 1080-wide screen it starts at x = (1080 - 400) / 2
        // = 340.
        GUILayout.BeginArea(new Rect((Screen.width-width)/2f, 0f, width, height));
        GUIStyle textStyle = new GUIStyle("Box");
        textStyle.alignment = TextAnchor.MiddleCenter;
        if ( GUILayout.Button
               (
                  current.Title + "\n" + current.Message,
                  textStyle,
                  GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)
               )
           )
        {
            // The callback runs before the banner hides; after a tap, Show still waits out
            // DisplayTime before the next one appears.
            if ( current.Callback != null )
            {
                current.Callback();
            }
            current = null;
        }
        GUILayout.EndArea();
    }
}
