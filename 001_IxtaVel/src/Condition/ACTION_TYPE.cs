namespace Condition {
	/**
		@brief お客様の行動
	*/
	public enum ACTION_TYPE {
		ENTER,		// 入店
		WALK,		// 歩く
		SIT,		// 着席
		EAT,		// 食事
		RETURN,		// 退店
	};
}
