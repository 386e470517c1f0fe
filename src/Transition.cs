using UnityEngine;

/// <summary>
/// How a screen comes in and goes out. hideOptScreen leaves the shared background screen alone.
/// </summary>
public abstract class Transition : MonoBehaviour {

	public abstract void enter(bool hideOptScreen = false);

	public abstract void exit(bool hideOptScreen = false);
}
