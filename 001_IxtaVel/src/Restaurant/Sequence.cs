using UnityEngine;

namespace Restaurant
{
	/// <summary>
	/// レストランの一連の処理. 持ち主が毎フレーム Update を呼び, true が返ったら終わり.
	/// 作った時点のシーンの物 (FloorMaster, UI, サウンド, 下パネル) を持つ.
	/// </summary>
	public abstract class Sequence
	{
		protected FloorMaster floorMaster;
		protected UIController uiController;
		protected SoundPlayer sound;
		protected LowerPanel lowerPanel;
		protected LowerLayoutBasePanel lowerLayoutBasePanel;

		protected Sequence()
		{
			RestaurantManager manager = RestaurantManager.Instance;
			if (manager != null) {
				floorMaster = manager.FloorMaster;
				uiController = manager.UIController;
			}
			sound = Find<SoundPlayer>("SoundPlayer");
			lowerPanel = Find<LowerPanel>("LowerPanel");
			lowerLayoutBasePanel = Find<LowerLayoutBasePanel>("LowerLayoutBasePanel");
		}

		private static T Find<T>(string name) where T : Component
		{
			GameObject go = GameObject.Find(name);
			return (go != null) ? go.GetComponent<T>() : null;
		}

		/// <summary>
		/// 1 フレーム進める. 終わったら true
		/// </summary>
		public abstract bool Update();
	}
}
