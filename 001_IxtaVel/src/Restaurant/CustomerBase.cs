/*
 * Base for restaurant customers: holds the CustomerManager through which floorMaster and
 * floorLayout are reached, the customer's info, and details of the dish currently being eaten.
 */
using UnityEngine;
using Restaurant;

namespace Restaurant
{
	public abstract class CustomerBase : CustomerBehaviour
	{
		protected CustomerManager manager;

		protected CustomerBase()
		{
		}

		protected FloorMaster floorMaster
		{
			get { return manager.FloorMaster; }
		}

		protected FloorLayout floorLayout
		{
			get { return manager.FloorLayout; }
		}

		/// <summary>
		/// お客情報。
		/// </summary>
		public CustomerInfo CustomerInfo { get; set; }

		/// <summary>
		/// Attaches the component and sets its manager, which floorMaster and floorLayout
		/// dereference.
		/// </summary>
		protected static T AddComponent<T>(GameObject go, CustomerManager manager) where T : CustomerBase
		{
			T t = go.AddComponent<T>();
			t.manager = manager;
			return t;
		}

		/// <summary>
		/// 食事中しかnon-nullではない。食事中にシーンが切り替えられた場合、OnDestroyでnon-nullになっているかもしれない。
		/// </summary>
		public FoodCurrentlyEatingInfo FoodCurrentlyEating { get; set; }
		/// <summary>
		/// Groups the recipe, level, serving table, start time and idol ID of the dish in progress.
		/// </summary>
		public class FoodCurrentlyEatingInfo
		{
			public RecipeInfo Recipe { get; set; }
			public int RecipeLevel { get; set; }
			public int ServingTableId { get; set; }
			public long StartTime { get; set; }
			public int IdolID { get; set; }
		}

		public virtual void ForceFinishEatingSequence()
		{
		}

		public bool IsDispGainPoint { get; set; }
	}
}
