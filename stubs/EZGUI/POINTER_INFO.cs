// Stand-in for EZ GUI's POINTER_INFO: the record of one pointer (touch or mouse) that EZ GUI hands
// to a control's input delegate.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		RELEASE_OFF,
		DRAG
	}

	public enum POINTER_TYPE
	{
		MOUSE,
		TOUCHPAD,
		RAY,
		MOUSE_TOUCHPAD,
		TOUCHPAD_RAY,
		MOUSE_RAY,
		ALL
	}

	public POINTER_TYPE type;
	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public RaycastHit hitInfo;
	public bool isTap;
	public IUIObject targetObj;
}
