/*
 * Represents each grid square that a piece of furniture covers, with a factory that picks a
 * subclass from the parent's furniture type. The base class has virtual Food, Reserved and
 * Available properties that read as null or false and drop writes, so only subclasses that
 * override them keep any state. Chairs and cooking tables track availability, and dining tables
 * track food, reservation and availability. Serving tables forward every read to a linked-list
 * node of ServingTableManager.ServingTable entries. Position stays (-1,-1) until a caller assigns
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapSystem
{
	public class FurnitureCell
	{
		readonly Furniture parent;
		IntVector2 position = new IntVector2(-1, -1);

		protected FurnitureCell(Furniture parent)
		{
			this.parent = parent;
		}

		public Furniture Parent { get { return parent; } }
		public IntVector2 Position{
			get { return position; }
			set { position = value; }
		}
		/// <summary>
		/// Writes to these base accessors are discarded, so setting Reserved on a chair or Food on
		/// a door cell has no effect.
		/// </summary>
		public virtual Food Food { get { return null; } set{} }
		public virtual bool Reserved { get { return false; } set{} }
		public virtual bool Available { get{ return false; } set{} }

		/// <summary>
		/// Floor, Wall, None and any type not listed here log an error and yield null rather than a
		/// cell.
		/// </summary>
		public static FurnitureCell Create(Furniture parent)
		{
			switch(parent.Data.Type){
			case FurnitureType.Chair:
				return new ChairCell(parent);
			case FurnitureType.DiningTable:
				return new DiningTableCell(parent);
			case FurnitureType.CookingTable:
				return new CookingTableCell(parent);
			case FurnitureType.ServingTable:
				return new ServingTableCell(parent);
			case FurnitureType.Door:
			case FurnitureType.Etc:
			case FurnitureType.WallDecoration:
				return new FurnitureCell(parent);
			default:
				DebugUtility.LogError("invalid furniture");
				return null;
			}
		}
	}

	class ChairCell: FurnitureCell
	{
		bool available;

		public ChairCell(Furniture parent): base(parent)
		{
			// The type check only logs an error, and the cell is still built with the mismatched
			// parent.
			if(parent.Data.Type != FurnitureType.Chair){
				DebugUtility.LogError("not chair");
			}
		}

		public override bool Available { get{ return available; } set{ available = value; } }
	}

	class DiningTableCell: FurnitureCell
	{
		Food food;
		bool reserved;
		bool available;

		public DiningTableCell(Furniture parent): base(parent)
		{
			if(parent.Data.Type != FurnitureType.DiningTable){
				DebugUtility.LogError("not dining table");
			}
		}

		public override Food Food { get{ return food; } set{ food = value; } }

		public override bool Reserved { get{ return reserved; } set{ 
				if(reserved && value){
					return;
				}
				reserved = value; 
			}
		}
		public override bool Available { get{ return available; } set{ available = value; } }
	}

	public class ServingTableCell: FurnitureCell
	{
		/// <summary>
		/// Links this cell to its serving-table entry in a linked list; null means the cell is not
		/// linked yet.
		/// </summary>
		LinkedListNode<ServingTableManager.ServingTable> servingTableNode;

		public ServingTableCell(Furniture parent): base(parent)
		{
			if(parent.Data.Type != FurnitureType.ServingTable){
				DebugUtility.LogError("not serving table");
			}
		}

		internal LinkedListNode<ServingTableManager.ServingTable> ServingTableNode { 
			get{ return servingTableNode; }
			set{ servingTableNode = value; }
		}

		internal ServingTableManager.ServingTable ServingTable{
			get{ return servingTableNode==null ? null : servingTableNode.Value; }
		}

		/// <summary>
		/// These forwarders dereference ServingTable, so they need ServingTableNode to be set
		/// first. Food overrides only the getter, so writes fall through to the base setter and are
		/// dropped.
		/// </summary>
		public int ServingTableID { get{ return ServingTable.ServingTableID; } }
		public override Food Food { get{ return ServingTable.Food; } }
		public int RecipeID { get{ return ServingTable.RecipeID; } }
		public int NumServings { get{ return ServingTable.NumServings; } }
	}

	class CookingTableCell: FurnitureCell
	{
		bool available;

		public CookingTableCell(Furniture parent): base(parent)
		{
			if(parent.Data.Type != FurnitureType.CookingTable){
				DebugUtility.LogError("not cooking table");
			}
		}

		public override bool Available { get{ return this.available; } set{ this.available = value; } }
	}
}
