/*
 * Drives a visiting friend. It picks a door from a random vacant seat and poses at the entrance
 * with a hello comment. If a seat is free it walks there and eats, then shows the after-meal panel
 * and comment while staying seated. When the visit ends, a seated visitor walks a two-point path
 * and stops facing a fixed diagonal, while a standing visitor takes that end pose at once.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Restaurant
{
	public class VisitorCustomer : CustomerBase
	{
		private class WalkToNextToSeatState : CustomerBehaviour.CustomerState
		{
			/// <summary>
			/// One shared instance serves every visitor; the state has no fields, so all
			/// per-visitor data lives on the customer.
			/// </summary>
			private static readonly WalkToNextToSeatState instance = new WalkToNextToSeatState();
			public static WalkToNextToSeatState Instance
			{
				get { return instance; }
			}

			public override void Enter(CustomerBehaviour bc)
			{
				VisitorCustomer customer = (VisitorCustomer)bc;
				customer.IsSitting = false;
				customer._character.PlayAnim(Character.Anim.Walk, string.Empty);
				customer._character.SetFace(Character.Face.Normal);
			}

			public override void Update(CustomerBehaviour bc)
			{
				VisitorCustomer customer = (VisitorCustomer)bc;
				if (customer.WalkTo(RestaurantManager.DeltaTime))
				{
					// Once WalkTo reports true, the visitor goes idle in NullState.
					customer.fsm.State = CustomerBehaviour.NullState;
					return;
				}
			}

			public override void Exit(CustomerBehaviour bc)
			{
				VisitorCustomer customer = (VisitorCustomer)bc;
				customer._character.CrossFadeAnim(Character.Anim.Stay, 0.15f, string.Empty);
				// Faces halfway between the local x and z axes, the same pose FinishVisiting sets
				// for a standing visitor.
				customer.transform.localRotation = Quaternion.LookRotation(new Vector3(1f, 0f, 1f), Vector3.up);
				customer._character.SetFace(Character.Face.Smile);
			}
		}

		public static VisitorCustomer AddComponent(GameObject go, CustomerManager manager)
		{
			return AddComponent<VisitorCustomer>(go, manager);
		}

		public override void FinishVisiting(Vector3 dir)
		{
			if (!IsSitting)
			{
				_character.CrossFadeAnim(Character.Anim.Stay, 0.15f, string.Empty);
				transform.localRotation = Quaternion.LookRotation(new Vector3(1f, 0f, 1f), Vector3.up);
				_character.SetFace(Character.Face.Smile);
				DestroyPopText();
				fsm.State = NullState;
			}
			else
			{
				Vector3 localPosition = transform.localPosition;
				// Height is zeroed before the route is built so both points lie on the floor
				// plane; the walk ends dir away from the current position.
				localPosition.y = 0f;
				transform.localPosition = localPosition;
				Vector3[] route = new Vector3[]
				{
					localPosition,
					localPosition + dir
				};

				_tracker = new PathTracker(route, _character.transform.forward);
				fsm.State = WalkToNextToSeatState.Instance;
			}
		}

		protected override float GetEatTimeScale(RecipeInfo recipeInfo)
		{
			// eat_rate is scaled by 10000 and multiplied by 0.2, so an eat_rate of 10000 gives 0.2
			// and 5000 gives 0.1.
			float eatRate = recipeInfo.eat_rate / 10000f;
			return 0.2f * eatRate;
		}

		protected override CustomerBehaviour.CustomerState OnReady()
		{
			var seat = floorMaster.GetVacantSeats().RandomElementOrDefault();
			Door = floorMaster.ChooseDoor(seat);
			return WaitComingState.Instance;
		}

		protected override float InitializePosing()
		{
			if (!_character.IsHeroine())
			{
				DebugUtil.LogError("!IsHeroine");
			}
			var str = UserData.GetHelloComment();
			PopText(str, 3.0f);
			floorMaster.FriendChefGO.GetComponent<ScareclowBehaviour>().LookAt(floorMaster.HeroineGO);
			floorMaster.AddEventSetCameraMove(this, 3f);
			_character.CrossFadeAnim(Character.Anim.Stay, 0.15f, string.Empty);
			return 2f;
		}

		protected override CustomerBehaviour.CustomerState OnPoseFinished()
		{
			RestaurantWork.Instance.IsStayingEntrance = false;
			SeatInfo seatInfo = manager.PutVisitorIntoFloor(this, Door);
			if (seatInfo != null)
			{
				SeatInfo = seatInfo;
				// Single throws unless exactly one of the seat's paths uses the chosen Door.
				PathInfo = SeatInfo.PathInfos.Single(
					pathInfo => pathInfo.Door == Door);
				manager.ShowPopUpOnFriendComing();
				return new WalkToSeatState(PathInfo.Path);
			}


			floorMaster.ShowPopUpOnFriendLeaving();
			// No seat was given, so the leaving pop-up shows and the visitor waits to go out.
			return WaitGoOutByNoSeatState.Instance;
		}

		protected override void OnWalkToSeatStart()
		{
			_character.SetAnimationSpeed(1.5f);
		}

		protected override CustomerBehaviour.CustomerState OnWalkToSeatFinisied()
		{
			// The panel is found by name on each call, so an active object called
			// LowerVisitFriendPanel carrying that component must exist.
			GameObject.Find("LowerVisitFriendPanel").GetComponent<LowerVisitFriendPanel>().ShowVisitFriendMealPanel();
			floorMaster.AddEventSetCameraMove(this, 0f);
			return NullState;
		}

		private void ShowPopUpVisitorAfterEating()
		{
			var str = UserData.GetEatComment();
			PopText(str, 3.0f);
			GameObject.Find("LowerVisitFriendPanel").GetComponent<LowerVisitFriendPanel>().ShowVisitFriendAfterMealPanel();
			floorMaster.AddEventSetCameraMove(this, 3f);
		}

		protected override CustomerBehaviour.CustomerState OnEatFinished()
		{
			floorMaster.PutFoodAway(this);
			ShowPopUpVisitorAfterEating();

			// Returning NullState keeps the visitor seated after eating until FinishVisiting moves
			// it.
			floorMaster.VisitorRevive();
			return NullState;
		}

		protected override void OnFinished()
		{
			manager.PutVisitorOutFloor(this);
		}
	}
}
