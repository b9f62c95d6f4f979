// Stand-in for EZ GUI's IUIObject: what every EZ GUI control is to the input system.
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	bool controlIsEnabled { get; set; }
	object Data { get; set; }
	void OnInput(ref POINTER_INFO ptr);
}
