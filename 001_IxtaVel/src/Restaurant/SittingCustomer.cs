/*
 * Runs a seated customer's visit. When it becomes ready, it needs a vacant seat and a chosen
 * recipe; it then reserves a random seat, places the food, sits down and starts eating. After
 * eating it walks to the door, or, for the player, first waits out a timer. Any failure while
 * getting ready removes the customer from the floor and returns no state.
 */
using UnityEngine;
using System;

namespace Restaurant
{
	public class SittingCustomer : CustomerBase
	{
		public static SittingCustomer AddComponent(GameObject go, CustomerManager manager, CustomerInfo customerInfo)
		{
			var customer = AddComponent<SittingCustomer>(go, manager);
			customer.CustomerInfo = customerInfo;
			return customer;
		}

		/// <summary>
		/// A new instance is made for each use, so every Enter restarts the timer from
		/// defaultPopTime.
		/// </summary>
		private class WaitStandingUpState : CustomerBehaviour.CustomerState
		{
			private float timer;

			public override void Enter(CustomerBehaviour bc)
			{
				SittingCustomer customer = (SittingCustomer)bc;
				timer = customer.defaultPopTime;
			}

			public override void Update(CustomerBehaviour bc)
			{
				SittingCustomer customer = (SittingCustomer)bc;
				timer -= RestaurantManager.DeltaTime;
				if (timer <= 0f)
				{
					customer.fsm.State = new CustomerBehaviour.WalkToDoorState(Character.Anim.Walk);
					return;
				}
			}
		}

		protected override CustomerBehaviour.CustomerState OnReady()
		{
			if (!floorMaster.VacantSeatExists())
			{
				manager.PutCustomerOutFloor(this);
				return null;
			}

			NormalRecipeChooser instance = NormalRecipeChooser.Instance;
			RecipeInfo recipeInfo =
				instance.Choose(
					floorLayout,
					(i) => {return 1.0f;});
			if (recipeInfo == null)
			{
				manager.PutCustomerOutFloor(this);
				return null;
			}

			SeatInfo seatInfo = floorMaster.GetVacantSeats().RandomElement();
			floorMaster.ReserveSeat(seatInfo, this);
			floorMaster.PutFoodOnTheCounter(recipeInfo.id, 1);
			if (floorMaster.ClearanceFlag)
			{
				DebugUtil.LogError("ClearanceFlag is enabled on visiting.");
			}

			if (!floorLayout.PutFoodOnTheTable(seatInfo.TableCell, recipeInfo.id))
			{
				manager.PutCustomerOutFloor(this);
				return null;
			}

			PlaceSitting(seatInfo);
			// Cost is scaled by 10000, so a cost of 12000 gives a price rate of 1.2.
			float priceRate = CustomerInfo.cost / 10000.0f;
			CustomerBehaviour.EatState eatState = CreateEatState(recipeInfo, priceRate);
			// A random normalized start point keeps customers seated at the same time from eating
			// in step.
			eatState.NormalizedAnimationStartTime = UnityEngine.Random.value;
			return eatState;
		}

		protected override void OnStandUp()
		{
			floorMaster.VacateSeat(this);
		}

		protected override CustomerBehaviour.CustomerState OnEatFinished()
		{
			_character.SetFace(Character.Face.Smile);
			floorMaster.PutFoodAway(this);
			// Player customers linger for defaultPopTime before leaving; others head for the door
			// at once.
			if (IsPlayer)
			{
				return new WaitStandingUpState();
			}

			return new CustomerBehaviour.WalkToDoorState(Character.Anim.Walk);
		}

		protected override void OnFinished()
		{
			manager.PutCustomerOutFloor(this);
		}
	}
}
