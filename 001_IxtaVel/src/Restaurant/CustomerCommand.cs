/*
 * Holds one customer command: a kind from Type plus an argument stored as object, which readers
 * must cast.
 */
using System;
using UnityEngine;

namespace Restaurant
{
	public class CustomerCommand
	{
		public enum Type
		{
			ComeToFurniture,
			CopyEntryTextByClientState,
			CopyEntryTextByTension,
			CopyText,
			Eat,
			ExpressionSwitching,
			Focus,
			PlayAnim,
			PlayCharacterEffect,
			PlaySound,
			SearchAction,
			Speak,
			WalkToDoor,
			WalkToSeat,
			PlaySound_02,
			Max,
		}

		public Type type;
		public object arg;
	}
}
