/*
 * Keyboard callbacks for finished text, keyboard position as a Rect, and text edits with cursor.
 */
using UnityEngine;

public delegate void CallbackCompleteKeyboard( string text );
public delegate void CallbackKeyboardPosition( Rect height );
public delegate void CallbackUpdateKeyboard( string text, string cursor );
