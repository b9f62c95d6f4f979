/*
 * Builds and drives the scene object for furniture drawn as a 3D model. The constructor fills one
 * FurnitureCell per footprint square, creates an empty holder GameObject under the scene's "Map"
 * object, and instantiates the model asset inside it. Setting X, Y or Rotation then moves and
 * turns the holder through updateModelTransform. Animation clips are sorted by furniture type at
 * construction: chairs keep an "onsit" clip, floor items and wall decorations cycle through
 * "ontap" clips on taps, and doors play "open" and "close". DoorFurniture counts Open and Close
 * calls, so the door opens on the first Open and closes only when every Open has been matched by a
 * Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MapSystem
{
	class ModelFurniture: Furniture
	{
		protected GameObject modelGameObject;
		protected Animation animation;
		int rotation;

		IEnumerable<string> actionClipNames;
		int actionIndex;

		string onsitActionClipName;

		protected ModelFurniture(FurnitureData data): base(data)
		{
			// One cell per footprint square, so a 2 by 3 model gets 6 cells.
			cells = new FurnitureCell[data.SizeX * data.SizeY];
			for(var i=0; i<data.SizeX * data.SizeY; ++i){
				cells[i] = FurnitureCell.Create(this);
			}

			modelGameObject = new GameObject("ModelFurniture");
			var modelTransform = modelGameObject.transform;
			// Grid Y goes into world x and grid X into world z, matching updateModelTransform.
			modelTransform.position = new Vector3(this.Y, 0.0f, this.X);
			modelTransform.parent = GameObject.Find("Map").transform;

			// Failures while instantiating are only logged. The furniture then exists without a
			// model, and animation stays null.
			try{
				if(data.ModelFurniture.ModelData.Asset != null){
					var resource = (GameObject)UnityEngine.Object.Instantiate(data.ModelFurniture.ModelData.Asset);
					animation = resource.animation;
					if(animation!=null){
						InitializeActionAnimation(animation);
					}
					var resourceTransform = resource.transform;
					var resourcePosition = resourceTransform.localPosition;//prefabにpositionを登録してたのが間違ってたのでとりま対処療法。
					// Assigning parent keeps the world position, so the local position read
					// beforehand is restored to keep the prefab's offset relative to the holder.
					resourceTransform.parent = modelTransform;
					resourceTransform.localPosition = resourcePosition;
				}
				else{
					DebugUtility.LogError(data.ModelFurniture.ModelData.NameCRC.ToString("x8")  + " is not exists");
				}
			}
			catch(Exception e){
				DebugUtility.LogError(e.Message);
			}

		}
		
		public GameObject ModelGameObject{
			get{ return modelGameObject; }
		}

		public Animation Animation{
			get{ return animation; }
		}

		static public ModelFurniture Create(FurnitureData data){
			if(data.Type==FurnitureType.Door){
				return new DoorFurniture(data);
			}
			else{
				return new ModelFurniture(data);
			}
		}

		/// <summary>
		/// The getter reads only the first renderer found. The setter switches every renderer in
		/// the hierarchy.
		/// </summary>
		public override bool Visibility
		{
			get{
				var r = modelGameObject.GetComponentInChildren<Renderer>();
				if(r!=null){
					return r.enabled;
				}
				else{
					DebugUtil.LogError("modelFurniture:not have Renderer:" + data.FurnitureID);
					return false;
				}
			}
			set{
				foreach(var c in modelGameObject.GetComponentsInChildren<Renderer>()){
					if(c!=null){
						c.enabled = value;
					}
				}
			}
		}

		/// <summary>
		/// Doors and wall decorations clamp negative coordinates to 0. For example, a wall
		/// decoration at X=3, Y=-1 gets Rotation 1, sits at (0, WallDecorationPositionY, 3) plus
		/// the offset for rotation 1, and is turned 90 degrees.
		/// </summary>
		void updateModelTransform()
		{
			var t = modelGameObject.transform;
			var modelOffset = data.ModelFurniture.GetModelOffset(Rotation);

			var positionX = (float)X;
			var positionY = (float)Y;

			var positionZ = this.Data.Type == FurnitureType.WallDecoration ? this.Data.WallDecorationPositionY : 0.0f;

			if(Data.Type==FurnitureType.Door ||
				Data.Type==FurnitureType.WallDecoration)
			{
				positionX = Mathf.Max(positionX, 0);
				positionY = Mathf.Max(positionY, 0);
			}
			
			t.position = new Vector3(positionY, positionZ, positionX) + modelOffset;
			t.rotation = Quaternion.AngleAxis(90 * Rotation, Vector3.up);
		}

		public override int X
		{
			get{
				return base.X;
			}
			set{
				position.x = value;
				updateModelTransform();
			}
		}

		public override int Y
		{
			get{
				return base.Y;
			}
			set{
				position.y = value;
				updateModelTransform();
			}
		}

		/// <summary>
		/// For doors and wall decorations, rotation is derived rather than stored: 1 when Y is -1,
		/// otherwise 0. Writes are ignored for them and for non-rotatable data. Other values are
		/// stored modulo 4, so 5 becomes 1.
		/// </summary>
		public override int Rotation
		{
			get{
				if(Data.Type==FurnitureType.Door ||
					Data.Type==FurnitureType.WallDecoration)
				{
					return Y != -1 ? 0 : 1;
				}
				else{
					return rotation;
				}
			}
			set
			{
				if(Data.Type==FurnitureType.Door ||
					Data.Type==FurnitureType.WallDecoration)
				{
					return;
				}
				if(!data.Rotatable){
					return;
				}
				rotation = value % 4;
				updateModelTransform();
			}
		}
		
		/// <summary>
		/// Nulling the field makes a second call do nothing.
		/// </summary>
		public override void Destroy()
		{
			if(modelGameObject!=null){
				UnityEngine.Object.Destroy(modelGameObject);
				modelGameObject = null;
			}
		}

		public override GameObject CreateGameObjectForGrabbingFurniture()
		{
			return MovingModelFurniture.Create(modelGameObject);
		}

		/// <summary>
		/// Collects every clip name on the model, then sets up type-specific action clips before
		/// posing the model with ResetAnimation.
		/// </summary>
		void InitializeActionAnimation(Animation animation)
		{
			animation.gameObject.AddComponent<FurnitureSePlayer>();

			var clipNames = new List<string>();
			foreach(AnimationState i in animation){
				clipNames.Add(i.name);
			}
			switch(Data.Type){
			case FurnitureType.Door:
				if(Debug.isDebugBuild){
					if(!clipNames.Any(name => name == "open")){
						DebugUtility.LogError("animation clip 'open' not found.");
					}
					if(!clipNames.Any(name => name == "close")){
						DebugUtility.LogError("animation clip 'close' not found.");
					}
				}
				break;
			case FurnitureType.Chair:
				onsitActionClipName = clipNames.FirstOrDefault(name => name.Contains("onsit"));
				break;
			case FurnitureType.Etc:
			case FurnitureType.WallDecoration:
				// Ontap clips are ordered by name, so taps play them in that order. The query is
				// deferred and re-evaluated on each Any, ElementAt and Count.
				actionClipNames = clipNames
					.Where(name =>name.Contains("ontap"))
					.OrderBy(name => name);
				if(!actionClipNames.Any()){
					actionClipNames = null;
				}
				else{
					foreach(var clipName in actionClipNames){
						var animationEvent = new AnimationEvent();
						animationEvent.time = 0.0f;
						animationEvent.functionName = "PlaySe";
						// Each ontap clip fires PlaySe at its start with the base sound name plus
						// the upper-cased clip name. For example, clip "ontap1" gives BaseSeName +
						// "_ONTAP1".
						animationEvent.stringParameter = this.BaseSeName + "_" + clipName.ToUpper();
						animation[clipName].clip.AddEvent(animationEvent);
					}
				}
				ClockFurniture.AddComponent(animation);
				break;
			}

			// A looping default clip is stopped when the furniture has its own action clips or is
			// a door. Otherwise it starts at a random point, so copies placed together play out of
			// step.
			if(animation.clip!=null && animation.clip.wrapMode == WrapMode.Loop){
				if(actionClipNames!=null || onsitActionClipName!=null || Data.Type==FurnitureType.Door){
					animation.Stop();
					DebugUtility.LogWarning("stop default loop animation.");
				}
				else{
					animation[animation.clip.name].normalizedTime = UnityEngine.Random.value;
				}
			}
			ResetAnimation();
		}

		/// <summary>
		/// Plays the clip, rewinds it to 0 and samples it to apply that pose. It then disables the
		/// state so the model holds the first frame.
		/// </summary>
		protected static void StopAnimationOnFrameZero(Animation animation, string name)
		{
			animation.Play(name);
			animation[name].time = 0.0f;
			animation.Sample();
			animation[name].enabled=false;
		}

		/// <summary>
		/// Doors override this method, so reaching the Door case here only logs. The final
		/// SendMessage lets other components on the model reset themselves, and does nothing if
		/// none listen.
		/// </summary>
		public override void ResetAnimation()
		{
			if(animation==null){
				return;
			}

			switch(Data.Type){
			case FurnitureType.Door:
				DebugUtility.LogError("shouldn't be here.");
				break;
			case FurnitureType.Chair:
				if(onsitActionClipName!=null){
					StopAnimationOnFrameZero(animation, onsitActionClipName);
				}
				break;
			case FurnitureType.Etc:
			case FurnitureType.WallDecoration:
				if(actionClipNames!=null){
					actionIndex = 0;
					StopAnimationOnFrameZero(animation, actionClipNames.First());
				}
				break;
			}

			animation.gameObject.SendMessage("ResetAnimation", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// The sit sound plays even when the chair has no onsit clip.
		/// </summary>
		public override void OnSit()
		{
			if(Data.Type==FurnitureType.Chair){
				PlaySe(BaseSeName + "_ONSIT");
				if(onsitActionClipName!=null){
					if(animation.isPlaying){
						DebugUtility.LogWarning("animation is playing on sit.");
					}
					animation.Play(onsitActionClipName);
				}
			}
		}

		/// <summary>
		/// Without action clips, a tap plays only the base sound. A tap during a running animation
		/// is ignored. Otherwise the next clip plays and the index wraps, so 3 clips play in the
		/// order 0, 1, 2, 0.
		/// </summary>
		public override void OnTapped()
		{
			if(actionClipNames==null){
				PlaySe(BaseSeName);
				return;
			}
			
			if(animation.isPlaying){
				return;
			}

			var actionName = actionClipNames.ElementAt(actionIndex);
			animation.Play(actionName);
			actionIndex++;
			if(actionIndex >= actionClipNames.Count()){
				actionIndex = 0;
			}
		}
	}

	class DoorFurniture: ModelFurniture, IDoor
	{
		/// <summary>
		/// Number of Open calls not yet matched by Close.
		/// </summary>
		int openedCount;

		public DoorFurniture(FurnitureData data): base(data)
		{
			this.openedCount = 0;

			var blindfoldAroundDoorGameObject = new GameObject("BlindfoldAroundDoor");
			blindfoldAroundDoorGameObject.AddComponent<BlindfoldAroundDoor>();
			blindfoldAroundDoorGameObject.transform.parent = modelGameObject.transform;
			blindfoldAroundDoorGameObject.transform.localRotation = Quaternion.identity;
			blindfoldAroundDoorGameObject.transform.localPosition = Vector3.zero;
		}

		public bool Opened{
			get{ return openedCount > 0; }
		}

		public bool IsAnimationPlaying { 
			get{ return animation!=null && animation.isPlaying; }
		}

		public void Open()
		{
			// Only the 0 to 1 step queues "open". For example, after two Opens the first Close
			// leaves the count at 1 and the door open, and the second Close reaches 0 and queues
			// "close".
			if(openedCount++ == 0 && animation!=null){
				animation.PlayQueued("open");
			}
		}

		public void Close() {
			if(--openedCount == 0 && animation!=null){
				animation.PlayQueued("close");
			}
			if(openedCount < 0){
				DebugUtility.LogError("openedCount < 0");
			}
		}

		/// <summary>
		/// Poses the door at the first frame of "open" and clears the open count.
		/// </summary>
		public override void ResetAnimation(){
			if(animation!=null){
				ModelFurniture.StopAnimationOnFrameZero(animation, "open");
			}
			openedCount = 0;
		}

		/// <summary>
		/// The blindfold child is detached while MovingModelFurniture.Create runs on the holder,
		/// then reattached to it.
		/// </summary>
		public override GameObject CreateGameObjectForGrabbingFurniture(){
			var blindfoldAroundDoor = modelGameObject.GetComponentInChildren<BlindfoldAroundDoor>();
			blindfoldAroundDoor.transform.parent = null;
			var t = MovingModelFurniture.Create(modelGameObject);
			blindfoldAroundDoor.transform.parent = modelGameObject.transform;
			return t;
		}
	}
}
