/*
 * Turns layout data into a Unity GameObject tree. Create builds a Document, hands it to a Parser
 * and returns the tree built under the ViewLytComposer. Document receives the start and end
 * callbacks for the document and each element. For each tag it calls a static Create method and
 * parents the result under the current element. It also gives each element a deeper z offset and
 * collects the direct children of a scroll element so they can be wrapped into list items when the
 * scroll closes. The composer is the shared state behind all of this: sound labels, event
 * notification, scroll list registration and sprite building all go through it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ViewLyt
{
	class Factory
	{
		/// <summary>
		/// Fallback character size for text elements that give no size attribute.
		/// </summary>
		private const float						DEFAULT_TEXT_SIZE = 27.0f;
		private const float						DEFAULT_NUMBER_SIZE = 32.0f;
		/// <summary>
		/// Fallback scroll bar width, used only when some bar attribute is present but the width is
		/// not.
		/// </summary>
		private const float						DEFAULT_BAR_W = 22;
		private static readonly Color			DEFAULT_TEXT_COLOR = new Color32(70, 40, 30, 255);

        /// <summary>
        /// Parses the data and then binds the handler to the composer, so the handler is not
        /// attached while the elements are being built. Returns null, with no handler set, if the
        /// document never created a composer.
        /// </summary>
        public GameObject Create( byte[] lyt_data, FILE_TYPE filetype, Action<EVENT> handler )
        {
			Document doc = new Document();
            Parser parser = new Parser( doc );

			parser.Parse( lyt_data, filetype );

			if( doc.gameObject != null ) {
				ViewLytComposer composer = doc.gameObject.GetComponent<ViewLytComposer>();
				composer.SetHandler( handler );
			}

			return doc.gameObject;
        }

        #region TagHandler

        /// <summary>
        /// Stores the root's sound label, animation flag and back event on the composer, then
        /// returns a plain object to act as the top of the tree.
        /// </summary>
        private static GameObject CreateRoot( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
        {
			string se_label = GetAttribute<string>( attrs, KEY.SE, null );
			bool animation = GetAttribute( attrs, KEY.ANIMATION, false );
			EVENT back_evt = GetAttribute<EVENT>( attrs, KEY.BACK_EVENT, EVENT.NONE );

			composer.SetSELabel( se_label );
			composer.SetAnim( animation );
			composer.SetBackEvent( back_evt );

			return CreateEmpty( name );
        }

		/// <summary>
		/// Adds a sized, anchored ViewLytBlank with no sprite, so other elements can be laid out
		/// inside it.
		/// </summary>
		private static GameObject CreateBlank( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
		{
			float width = GetAttribute( attrs, KEY.WIDTH, 0.0f );
			float height = GetAttribute( attrs, KEY.HEIGHT, 0.0f );
			ANCHOR anchor = GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );

			GameObject go = new GameObject( name );

			ViewLytBlank blank = go.AddComponent<ViewLytBlank>();
			blank.SetAnchor( anchor );
			blank.SetSize( width, height );

			return go;
		}

        private static GameObject CreateBase( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
        {
			float width = GetAttribute( attrs, KEY.WIDTH, 0.0f );
			float height = GetAttribute( attrs, KEY.HEIGHT, 0.0f );
			Color color = GetAttribute( attrs, KEY.COLOR, Color.white );
			string src = GetAttribute<string>( attrs, KEY.SRC, null );
			// This cast reuses the numeric value of the ANCHOR enum, so ANCHOR members must keep
			// the same order as SlicedSprite.Anchor. The same applies to the other anchor and
			// alignment casts below.
			SlicedSprite.Anchor anchor = (SlicedSprite.Anchor)GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			bool tiled = GetAttribute( attrs, KEY.TILED, false );
			
			GameObject go = new GameObject( name );

			SlicedSprite base_sprite = go.AddComponent<SlicedSprite>();

			composer.Build( src, base_sprite, false, tiled, null );
			base_sprite.SetColor( color, false );
			base_sprite.SetSize( width, height, false );
			base_sprite.SetAnchor( anchor, false );

			// Each border defaults to 16 when the layout leaves it out.
			float border_left = GetAttribute( attrs, KEY.BORDER_LEFT, 16.0f );
			float border_top = GetAttribute( attrs, KEY.BORDER_TOP, 16.0f );
			float border_right = GetAttribute( attrs, KEY.BORDER_RIGHT, 16.0f );
			float border_bottom = GetAttribute( attrs, KEY.BORDER_BOTTOM, 16.0f );
			base_sprite.SetBorder(border_left, border_top, border_right, border_bottom, false);

			return go;
        }

		private static GameObject CreateImg( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
		{
			float width = GetAttribute( attrs, KEY.WIDTH, 0.0f );
			float height = GetAttribute( attrs, KEY.HEIGHT, 0.0f );
			Color color = GetAttribute( attrs, KEY.COLOR, Color.white );
			string src = GetAttribute<string>( attrs, KEY.SRC, null );
			SpriteRoot.ANCHOR_METHOD anchor = (SpriteRoot.ANCHOR_METHOD)GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			bool tiled = GetAttribute( attrs, KEY.TILED, false );
			// The sprite sizes itself from its source unless both width and height are given.
			// Giving only one of them still turns auto-resize on.
			bool auto_resize = !( ContainsAttribute( attrs, KEY.WIDTH ) && ContainsAttribute( attrs, KEY.HEIGHT ) );

			GameObject go = new GameObject( name );

			SimpleSprite img_sprite = go.AddComponent<SimpleSprite>();

			composer.Build( src, img_sprite, auto_resize, tiled, null );
			img_sprite.SetAnchor( anchor );
			img_sprite.SetSize( width, height );
			img_sprite.SetColor( color );

			return go;
		}

		/// <summary>
		/// Builds the object with two children: a visible "sprite" child, and a "btn" child that
		/// carries the UIButton and a trigger BoxCollider for input. Pressing can lighten the
		/// sprite, shift it vertically, or both. A tap notifies the composer of the event and plays
		/// the sound.
		/// </summary>
		private static GameObject CreateButton( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
		{
			float width = GetAttribute( attrs, KEY.WIDTH, 0.0f );
			float height = GetAttribute( attrs, KEY.HEIGHT, 0.0f );
			Color color = GetAttribute( attrs, KEY.COLOR, Color.white );
			string src = GetAttribute<string>( attrs, KEY.SRC, null );
			SpriteRoot.ANCHOR_METHOD anchor = (SpriteRoot.ANCHOR_METHOD)GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			EVENT evt = GetAttribute( attrs, KEY.EVENT, EVENT.NONE );
			string se_label = GetAttribute<string>( attrs, KEY.SE, null );

			bool auto_resize = !( ContainsAttribute( attrs, KEY.WIDTH ) && ContainsAttribute( attrs, KEY.HEIGHT ) );

			GameObject go = new GameObject( name );

			GameObject sprite_go = new GameObject( "sprite" );
			GameObject btn_go = new GameObject( "btn" );

			AttachTo( sprite_go, go );
			AttachTo( btn_go, go );

			SimpleSprite sprite = sprite_go.AddComponent<SimpleSprite>();

			// The HSV shader is what makes the _LightnessOffset material property below available.
			composer.Build( src, sprite, auto_resize, false, Shader.Find("Custom/HSVColor") );

			sprite.SetAnchor( anchor );
			sprite.SetSize( width, height );
			sprite.SetColor( color );

			BoxCollider collider = btn_go.AddComponent<BoxCollider>();
			UIButton btn = btn_go.AddComponent<UIButton>();

			// The button is first given the sprite's anchor and size so that its mesh vertices
			// describe the touch area.
			btn.SetAnchor( anchor );
			btn.SetSize( width, height );
			btn.SetColor( color );

			Vector3 left_top = btn.spriteMesh.vertices[1];
			Vector3 right_bottom = btn.spriteMesh.vertices[3];

			// The collider covers the span between the two corner vertices and is centred on their
			// midpoint. For example, corners (-50,20) and (50,-20) give size (100,-40) and centre
			// (0,0).
			collider.size = right_bottom - left_top;
			collider.center = left_top + collider.size * 0.5f;
			collider.isTrigger = true;
			
			// Once the bounds are copied into the collider, the button's own mesh is shrunk to
			// zero, so only the "sprite" child is drawn.
			btn.SetSize( 0, 0 );


			// These start as null and may be assigned further down. on_touched reads the captured
			// variables each time it runs, so it sees those later assignments, and any effect that
			// is not configured is simply skipped.
			Action<bool> set_lightness = null;
			Action<bool> set_move = null;
			Action<bool> on_touched = ( flg ) => {
				if( set_move != null )
					set_move( flg );
				
				if( set_lightness != null )
					set_lightness( flg );
			};

			if( ContainsAttribute( attrs, KEY.LIGHTNESS_OFFSET ) )
			{
				float offset = GetAttribute( attrs, KEY.LIGHTNESS_OFFSET, 0.0f );
				string label = "_LightnessOffset";

				set_lightness = ( on ) => 
				{
					// This writes to the renderer's shared material rather than to a per-renderer
					// copy.
					Material mat = sprite.renderer.sharedMaterial;
					mat.SetFloat( label, on ? offset : 0.0f );
				};
			}

			if( ContainsAttribute( attrs, KEY.YSHIFT ) )
			{
				float yshift = GetAttribute( attrs, KEY.YSHIFT, 0.0f );
				// The resting position is read once, here, so later moves of the sprite are not
				// taken into account when toggling.
				Vector3 pos_default = sprite.transform.localPosition;
				Vector3 pos_touched = new Vector3( pos_default.x, pos_default.y + yshift, pos_default.z );

				set_move = ( on ) =>
				{
					sprite.transform.localPosition = on ? pos_touched : pos_default;
				};
			}


			btn.SetInputDelegate( ( ref POINTER_INFO ptr ) =>
			{
				switch( ptr.evt ) {
					// Pressing or dragging lights the button up, unless the button is already in
					// its ACTIVE state.
					case POINTER_INFO.INPUT_EVENT.PRESS:case POINTER_INFO.INPUT_EVENT.DRAG:
						if( btn.controlState != UIButton.CONTROL_STATE.ACTIVE )
							on_touched( true );
						break;

					case POINTER_INFO.INPUT_EVENT.RELEASE:case POINTER_INFO.INPUT_EVENT.TAP:
						// On release or tap, the button stays lit only if the pointer is not a
						// touchpad and it hit this exact collider. In every other case the
						// highlight is cleared.
						if( ptr.type != POINTER_INFO.POINTER_TYPE.TOUCHPAD && ptr.hitInfo.collider == collider )
							on_touched( true );
						else
							on_touched( false );
						break;

					case POINTER_INFO.INPUT_EVENT.MOVE_OFF:case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
						on_touched( false );
						break;
				}

				// The tap is handled after the highlight switch, so the same TAP event both
				// updates the visuals and fires the notification and sound.
				if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
				{
					composer.Notify( evt );
					composer.PlaySE( se_label );
				}
			});

			return go;
		}

		/// <summary>
		/// Creates a ready-made button from a prefab. The type picks the prefab, the event and the
		/// sound label. A type with no case keeps the defaults: no event, the close prefab and
		/// SE_SYS_TOUCH.
		/// </summary>
		private static GameObject CreateEmbeddedButton( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
		{
			Color color = GetAttribute( attrs, KEY.COLOR, Color.white );
			ANCHOR anchor = GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			EBUTTON_TYPE type = GetAttribute( attrs, KEY.TYPE, EBUTTON_TYPE.CLOSE );

			EVENT evt = EVENT.NONE;
			string prefab_name = "UI/ViewLyt/ViewLytBtnClose";
			string se_label = "SE_SYS_TOUCH";

			switch( type )
			{
			case EBUTTON_TYPE.CLOSE:
				evt = EVENT.TAP_OK;
				prefab_name = "UI/ViewLyt/ViewLytBtnClose";
				break;
			case EBUTTON_TYPE.OK:
				evt = EVENT.TAP_YES;
				prefab_name = "UI/ViewLyt/ViewLytBtnOK";
				se_label = "SE_SYS_TOUCH_OK";
				break;
			case EBUTTON_TYPE.CANCEL:
				evt = EVENT.TAP_NO;
				prefab_name = "UI/ViewLyt/ViewLytBtnCancel";
				se_label = "SE_SYS_TOUCH_CAN";
				break;
			case EBUTTON_TYPE.NEXT:
				evt = EVENT.TAP_NEXT;
				prefab_name = "UI/ViewLyt/ViewLytBtnNext";
				break;
			case EBUTTON_TYPE.RETURN:
				evt = EVENT.TAP_RETURN;
				prefab_name = "UI/ViewLyt/ViewLytBtnReturn";
				break;
			case EBUTTON_TYPE.NOW:
				evt = EVENT.TAP_NOW;
				prefab_name = "UI/ViewLyt/ViewLytBtnNow";
				break;
			case EBUTTON_TYPE.LATER:
				evt = EVENT.TAP_LATER;
				prefab_name = "UI/ViewLyt/ViewLytBtnLater";
				se_label = "SE_SYS_TOUCH_CAN";
				break;
			case EBUTTON_TYPE.CLEAR_COUNTER:
				evt = EVENT.TAP_CLEAR_COUNTER;
				prefab_name = "UI/ViewLyt/ViewLytBtnClearCounter";
				break;
			case EBUTTON_TYPE.COOK_AGAIN:
				evt = EVENT.TAP_COOK_AGAIN;
				prefab_name = "UI/ViewLyt/ViewLytBtnCookAgain";
                break;
            case EBUTTON_TYPE.CLOSE_500W72H:
                evt = EVENT.TAP_OK;
                prefab_name = "UI/ViewLyt/ViewLytBtnClose500x72";
                break;
			case EBUTTON_TYPE.CLOSE_550W72H:
				evt = EVENT.TAP_OK;
                prefab_name = "UI/ViewLyt/ViewLytBtnClose550x72";
                break;
			case EBUTTON_TYPE.NEXT_526W70H:
				evt = EVENT.TAP_NEXT;
				prefab_name = "UI/ViewLyt/ViewLytBtnNext526x70";
				break;
			case EBUTTON_TYPE.RETURN_500W72H:
				evt = EVENT.TAP_RETURN;
				prefab_name = "UI/ViewLyt/ViewLytBtnReturn500x72";
				break;
			case EBUTTON_TYPE.RETURN_596W70H:
				evt = EVENT.TAP_RETURN;
				prefab_name = "UI/ViewLyt/ViewLytBtnReturn596x70";
				break;
			case EBUTTON_TYPE.PROBABILITY:
				evt = EVENT.TAP_GACHA_PROBABILITY;
				prefab_name = "UI/ViewLyt/ViewLytBtnProbability";
				break;
			}
			// An explicit event attribute overrides the event that the type chose.
			evt = GetAttribute( attrs, KEY.EVENT, evt );

			GameObject go = UnityEngine.Object.Instantiate( Resources.Load( prefab_name ) ) as GameObject;
			go.name = name;

			UIButton btn = go.GetComponent<UIButton>();

			btn.SetInputDelegate( ( ref POINTER_INFO ptr ) => 
			{
				if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
				{
					composer.Notify( evt );
					composer.PlaySE( se_label );
				}
			});

			// The prefab's own width and height decide the anchor shift. For example, UPPER_LEFT
			// on a 200x80 button places it at (100,-40).
			go.transform.localPosition = AnchorOffset( anchor, btn.width, btn.height );

			return go;
		}

		/// <summary>
		/// Text has two modes. With fit, a SpriteTextAdjuster receives the width and the text while
		/// the SpriteText is forced to a single line with no width limit. Without fit, the width
		/// becomes the SpriteText's wrap width and the multiline attribute applies.
		/// </summary>
		private static GameObject CreateText( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
		{
			GameObject go = new GameObject( name );

			SpriteText text = go.AddComponent<SpriteText>();

			float width = GetAttribute( attrs, KEY.WIDTH, 0.0f );
			float size = GetAttribute( attrs, KEY.SIZE, DEFAULT_TEXT_SIZE );
			Color color = GetAttribute( attrs, KEY.COLOR, DEFAULT_TEXT_COLOR ); // lytのデフォルトは27/70
			SpriteText.Anchor_Pos anchor = (SpriteText.Anchor_Pos)GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			SpriteText.Alignment_Type align = (SpriteText.Alignment_Type)GetAttribute( attrs, KEY.ALIGN, ALIGN.CENTER );
			float line_space = GetAttribute( attrs, KEY.LINE_SPACE, 1.1f );
			bool multiline = GetAttribute( attrs, KEY.MULTILINE, true );
			// Missing text gives an empty string rather than null.
			string txt = GetAttribute<string>( attrs, KEY.TEXT, String.Empty );
			bool fit = GetAttribute( attrs, KEY.FIT, false );
			
			text.parseColorTags = true;
			text.SetCharacterSize( size );
			text.SetColor( color );
			text.SetAnchor( anchor );
			text.SetAlignment( align );
			text.SetLineSpacing( line_space );

			if( fit )
			{
				SpriteTextAdjuster adjuster = go.AddComponent<SpriteTextAdjuster>();

				text.multiline = false;
				text.maxWidth = 0.0f;
				adjuster.SetMaxWidth( width );
				adjuster.Text = txt;
			}
			else
			{
				text.maxWidth = width;
				text.multiline = multiline;
				text.Text = txt;
			}

			return go;
		}

        /// <summary>
        /// Uses the sprite size passed in here instead of the texture's own size, because
        /// m_useTextureSize is turned off.
        /// </summary>
        private static GameObject CreateNumber( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
        {
			float size = GetAttribute( attrs, KEY.SIZE, DEFAULT_NUMBER_SIZE );
			int number = GetAttribute( attrs, KEY.NUMBER, 0 );
			UINumber.Anchor anchor = (UINumber.Anchor)GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			Color color = GetAttribute( attrs, KEY.COLOR, Color.white );

            GameObject go = new GameObject( name );

			UINumber uiNumber = go.AddComponent<UINumber>();
			uiNumber.m_anchor = anchor;
			uiNumber.m_useTextureSize = false;

			// 順番を間違えると行間が2行目に適応されない
			uiNumber.CharHeight = size;
			uiNumber.SetColor( color );
			uiNumber.SetValue( number );

			return go;
		}

		/// <summary>
		/// Builds a vertical UIScrollList with the given viewable area, registers it with the
		/// composer, and optionally adds a scroll bar instance as a child. The list's items are
		/// added later, when the scroll element ends.
		/// </summary>
		private static GameObject CreateScroll( string name, ViewLytComposer composer, Dictionary<object, object> attrs )
		{	
			float width = GetAttribute( attrs, KEY.WIDTH, 0.0f );
			float height = GetAttribute( attrs, KEY.HEIGHT, 0.0f );
			ANCHOR anchor = GetAttribute( attrs, KEY.ANCHOR, ANCHOR.MIDDLE_CENTER );
			UIScrollList.ALIGNMENT alignment = (UIScrollList.ALIGNMENT)GetAttribute( attrs, KEY.ALIGN, ALIGN.CENTER );
			float space = GetAttribute( attrs, KEY.SPACE, 0.0f );
			bool centering = GetAttribute( attrs, KEY.CENTERING, false );

			GameObject go = new GameObject( name );
			UIScrollList scroller = go.AddComponent<UIScrollList>();

            // A scroll bar is created only when at least one bar attribute is present. Every bar
            // value the layout leaves out then falls back to a default.
            if( ContainsAttribute( attrs, KEY.BAR_X ) ||
                ContainsAttribute( attrs, KEY.BAR_Y ) ||
                ContainsAttribute( attrs, KEY.BAR_W ) ||
                ContainsAttribute( attrs, KEY.BAR_H ) ||
                ContainsAttribute( attrs, KEY.BAR_COLOR ) )
            {
                float bar_w = GetAttribute<float>( attrs, KEY.BAR_W, DEFAULT_BAR_W );
                float bar_h = GetAttribute<float>( attrs, KEY.BAR_H, height );
                // By default the bar sits half the spare width right of centre. For example, a
                // scroll 600 wide with a bar 22 wide puts the bar at x = (600-22)*0.5 = 289.
                float x = GetAttribute<float>( attrs, KEY.BAR_X, ( width - bar_w ) * 0.5f );
                float y = GetAttribute<float>( attrs, KEY.BAR_Y, 0.0f );
                Color color = GetAttribute( attrs, KEY.BAR_COLOR, Color.white );

                GameObject sb_go = UnityEngine.Object.Instantiate( Resources.Load( "UI/ViewLyt/ViewLytScrollBar" ) ) as GameObject;
                sb_go.name = "scrollbar";

                UIScrollBar sb = sb_go.GetComponent<UIScrollBar>();
                sb.SetSize( bar_h, bar_w );
                sb.SetColor( color );

                scroller.slider = sb;

                sb_go.transform.parent = go.transform;
                sb_go.transform.localPosition = new Vector3( x, y, 0.0f );
                sb_go.transform.localScale = Vector3.one;
            }
			
			scroller.orientation = UIScrollList.ORIENTATION.VERTICAL;
			scroller.viewableArea = new Vector2( width, height );
			scroller.alignment = alignment;
			scroller.itemSpacing = space;

			// The list is shifted so that its anchor point lands on the element's origin. The
			// shift is kept because StartElement adds its own offset to this position.
			go.transform.localPosition = AnchorOffset( anchor, width, height );

			composer.AddScrollList( scroller, centering );

			return go;
		}

		private static GameObject CreateEmpty( string name )
		{
			return new GameObject( name );
		}
		#endregion

        /// <summary>
        /// Receives the parse callbacks and builds the tree. m_current always points at the
        /// innermost open element, and it starts at the composer's Root. StartElement moves it down
        /// to the new object and EndElement moves it back to the parent, so element starts and ends
        /// must be balanced.
        /// </summary>
        internal class Document : Handler
        {
			/// <summary>
			/// This is null until StartDocument has run.
			/// </summary>
			public GameObject gameObject { get { return m_composer != null ? m_composer.gameObject : null; } }

			public override void StartDocument()
			{
				GameObject composer = new GameObject( "composer" );
				m_composer = composer.AddComponent<ViewLytComposer>();
				// The composer object is placed under its own Root, so it lives inside the tree it
				// returns.
				composer.transform.parent = m_composer.Root.transform;

				m_current = m_composer.Root;
			}

			public override void EndDocument()
			{
				// Reaching the end with m_current anywhere other than Root means an element start
				// had no matching end. This is only logged.
				if( m_composer.Root != m_current ) {
					DebugUtil.LogError( "ViewLyt.Factory.Document.EndDocument: error!! root != current" );
				}
			}

			public override void StartElement(TAG tag, Dictionary<object, object> attrs)
			{
				GameObject obj = null;

				switch( tag ) {
					case TAG.ROOT: 		obj = CreateRoot( tag.ToString(), m_composer, attrs ); break;
					case TAG.BLANK:		obj = CreateBlank( tag.ToString(), m_composer, attrs ); break;
					case TAG.BASE:		obj = CreateBase( tag.ToString(), m_composer, attrs ); break;
					case TAG.IMG:		obj = CreateImg( tag.ToString(), m_composer, attrs ); break;
					case TAG.BUTTON:	obj = CreateButton( tag.ToString(), m_composer, attrs ); break;
					case TAG.EBUTTON:	obj = CreateEmbeddedButton( tag.ToString(), m_composer, attrs ); break;
					case TAG.TEXT:		obj = CreateText( tag.ToString(), m_composer, attrs ); break;
					case TAG.NUMBER:	obj = CreateNumber( tag.ToString(), m_composer, attrs ); break;
					case TAG.SCROLL:
						// Scroll elements cannot be nested. An inner scroll becomes an empty
						// object, and its children are collected into the outer scroll's list,
						// because m_children stays in use for the outer one.
						if( m_children != null ) {
							DebugUtil.LogError( "ViewLyt.Factory.Document: scr tag nested." );
							obj = CreateEmpty( tag.ToString() );
						}
						else {
							m_children = new List<GameObject>();
							obj = CreateScroll( tag.ToString(), m_composer, attrs );
						}
						break;
					default:
						DebugUtil.LogWarning( "ViewLyt.Factory.Document: unknown tag -> " + tag.ToString() );
						obj = CreateEmpty( tag.ToString() );
						break;
				}

				// Only direct children of an open scroll list are collected. Deeper descendants
				// stay under those children.
				if( m_current.GetComponent<UIScrollList>() != null ) {
					m_children.Add( obj );
				}

				// The z offset keeps growing and is never restored, so each element in document
				// order sits 0.01 further back than the previous one. For example, the third
				// element gets z -0.03 added to its local position.
				m_cur_z -= ZSHIFT;

				float posx = GetAttribute( attrs, KEY.POSX, 0.0f );
				float posy = GetAttribute( attrs, KEY.POSY, 0.0f );
				// The position is computed before parenting because reparenting changes
				// localPosition to keep the world position. Assigning it again afterwards makes
				// the offset local to the parent.
				Vector3 shift_pos = obj.transform.localPosition + new Vector3( posx, posy, m_cur_z );

				obj.transform.parent = m_current.transform;
				m_current = obj;

				obj.transform.localPosition = shift_pos;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
			}

			public override void EndElement(TAG tag)
			{
				// When a scroll closes, every collected child is wrapped and added to the list.
				// m_children is then cleared so another scroll can start.
				if( tag == TAG.SCROLL ) {
					UIScrollList scroll = m_current.GetComponent<UIScrollList>();
					if( scroll != null ) {
						foreach( GameObject item in m_children ) {
							scroll.AddItem( WrapGameObject( item ) );
						}
						m_children = null;
					}
				}

				// Steps back up to the parent. For a top-level element this returns to Root.
				m_current = m_current.transform.parent.gameObject;
			}

			private const float		ZSHIFT = 0.01f;

			/// <summary>
			/// This composer is shared by every Create method. Events, sounds and scroll lists are
			/// all registered on it.
			/// </summary>
			private ViewLytComposer		m_composer;
			private GameObject			m_current;
			private float				m_cur_z;
			/// <summary>
			/// Non-null only while a scroll element is open. It holds that scroll's direct children
			/// in document order.
			/// </summary>
			private List<GameObject>	m_children;
        }

		#region uiv internal function

		/// <summary>
		/// Keys are stored as int in the attribute dictionary. A null dictionary or a missing key
		/// returns the default. Enum values are cast directly. Other values go through
		/// Convert.ChangeType, so for example an int 22 stored for a float attribute comes back as
		/// 22.0f.
		/// </summary>
		private static Type GetAttribute<Type>( Dictionary<object, object>attrs, KEY key, Type def )
		{
			if( attrs == null ) {
				return def;
			}
			if( attrs.ContainsKey( (int)key ) == true ) {
				object value = attrs[(int)key];
				if( typeof( Type ).IsEnum == false ) {
					value = Convert.ChangeType(value, typeof(Type));
				}
				return (Type)value;
			}
			return def;
		}

		/// <summary>
		/// Uses the same int key form as GetAttribute.
		/// </summary>
		private static bool ContainsAttribute( Dictionary<object, object> attrs, KEY key )
		{
			return attrs.ContainsKey( (int)key );
		}

		/// <summary>
		/// Parents the child and resets its local transform, so the child sits exactly at the
		/// parent's origin.
		/// </summary>
		private static void AttachTo(GameObject child, GameObject to)
		{
			child.transform.parent = to.transform;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			child.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Puts a scroll item inside a new UIListItemContainer. Only the item's x offset is kept.
		/// Its y and z, including the accumulated z shift, are reset to zero inside the container.
		/// </summary>
		private static UIListItemContainer WrapGameObject( GameObject item )
		{
			GameObject go = new GameObject( "container" );
			UIListItemContainer container = go.AddComponent<UIListItemContainer>();

			// アイテムの座標をそのままにして、子供集める用のGameObjectに突っ込む
			Vector3 pos = item.transform.localPosition;
			item.transform.parent = go.transform;
			item.transform.localPosition = new Vector3( pos.x, 0.0f, 0.0f );
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one;

			container.AddChild( item );

			return container;
		}

		/// <summary>
		/// Returns the shift that moves a centred box of the given size so that its anchor point
		/// sits at the origin. MIDDLE_CENTER, or any anchor not listed, gives zero. For example,
		/// BOTTOM_RIGHT with 300x100 gives (-150, 50).
		/// </summary>
		private static Vector2 AnchorOffset(ANCHOR anchor, float width, float height)
		{
			float hx = width *0.5f;
			float hy = height *0.5f;
			Vector2 result = Vector2.zero;
			switch (anchor)
			{
			case ANCHOR.UPPER_LEFT:
				result.x = hx;
				result.y = -hy;
				break;
			case ANCHOR.MIDDLE_LEFT:
				result.x = hx;
				result.y = 0.0f;
				break;
			case ANCHOR.BOTTOM_LEFT:
				result.x = hx;
				result.y = hy;
                break;
            case ANCHOR.UPPER_CENTER:
				result.x = 0.0f;
				result.y = -hy;
				break;
			case ANCHOR.MIDDLE_CENTER:
				result.x = 0.0f;
				result.y = 0.0f;
				break;
			case ANCHOR.BOTTOM_CENTER:
				result.x = 0.0f;
                result.y = hy;
                break;
            case ANCHOR.UPPER_RIGHT:
                result.x = -hx;
                result.y = -hy;
                break;
            case ANCHOR.MIDDLE_RIGHT:
				result.x = -hx;
				result.y = 0.0f;
				break;
			case ANCHOR.BOTTOM_RIGHT:
                result.x = -hx;
                result.y = hy;
                break;
            }
            return result;
		}
		#endregion
	}
}
