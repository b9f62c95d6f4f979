/*
 * Enumerations naming the vocabulary of a view layout: node tags, attribute keys, alignment and
 * anchor positions, built-in button kinds, tap events and file formats. A layout stores these as
 * integers, and most members take implicit values, so inserting one mid-list shifts every later
 * value.
 */
namespace ViewLyt
{
	public enum ALIGN
	{
		LEFT,
		CENTER,
		RIGHT
	}

	public enum ANCHOR
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}

	public enum EBUTTON_TYPE
	{
		NONE,
		CLOSE,
		OK,
		CANCEL,
		NEXT,
		RETURN,
		NOW,
		LATER,
		CLEAR_COUNTER,
		COOK_AGAIN,
		CLOSE_500W72H,
		CLOSE_550W72H,
		NEXT_526W70H,
		RETURN_500W72H,
		RETURN_596W70H,
		/// <summary>
		/// PROBABILITY is pinned to 16; the members before it run 0 to 14, so no member takes 15.
		/// </summary>
		PROBABILITY = 16
	}

	public enum EVENT
	{
		NONE,
		TAP_OK,
		TAP_YES,
		TAP_NO,
		TAP_COOK_AGAIN,
		TAP_CLEAR_COUNTER,
		TAP_NOW,
		TAP_LATER,
		TAP_NEXT,
		TAP_RETURN,
		TAP_DETAIL,
		TAP_RETRY,
		TAP_REMOVE,
		TAP_IDOL_TV,
		TAP_GACHA_PROBABILITY
	}

	public enum FILE_TYPE
	{
		NONE,
		MSGPACK,
		XML
	}

	public enum KEY
	{
		NONE,
		WIDTH,
		HEIGHT,
		COLOR,
		SRC,
		POSX,
		POSY,
		SIZE,
		ALIGN,
		ANCHOR,
		SPACE,
		MULTILINE,
		TEXT,
		LINE_SPACE,
		NUMBER,
		LIGHTNESS_OFFSET,
		YSHIFT,
		BAR_X,
		BAR_Y,
		BAR_W,
		BAR_H,
		BAR_COLOR,
		BORDER_TOP,
		BORDER_LEFT,
		BORDER_BOTTOM,
		BORDER_RIGHT,
		TYPE,
		EVENT,
		RESOURCE_NAME,
		SE,
		ANIMATION,
		BACK_EVENT,
		FIT,
		TILED,
		CENTERING,
		/// <summary>
		/// TAG, ATTRS and CHILDREN take 10001, 10002 and 10003. The attribute keys run 1 to 34
		/// (TYPE is 26), so these three stay apart from them.
		/// </summary>
		TAG = 10001,
		ATTRS,
		CHILDREN
	}

	public enum TAG
	{
		NONE,
		BASE,
		IMG,
		TEXT,
		BUTTON,
		EBUTTON,
		NUMBER,
		SCROLL,
		LOOP,
		ROOT,
		BLANK
	}

}
