using System;
using UnityEngine;
using UnityEngine.Events;

public class HardwareKeyBinding : MonoBehaviour {

	public KeyCode Key;
	public KeyEvent KeyDown;
	public KeyEvent KeyUp;
	public KeyEvent KeyPressed;

	/// <summary>
	/// Because of the else-if order, the press frame fires only KeyDown and the release frame only
	/// KeyUp; KeyPressed fires on held frames between.
	/// </summary>
	private void Update() {
		if ( Input.GetKeyDown( Key ) ) {
			KeyDown.Invoke();
		}else if ( Input.GetKeyUp( Key ) ) {
			KeyUp.Invoke();
		}else if ( Input.GetKey( Key ) ) {
			KeyPressed.Invoke();
		}
	}
	[Serializable]
	public class KeyEvent : UnityEvent {}
}
