/*
 * Turns layout data into handler calls: StartDocument, nested StartElement/EndElement pairs, then
 * EndDocument. The entry Parser uses the XML reader for FILE_TYPE.XML and the MessagePack reader
 * for any other value. The XML path maps names through lookup tables, checks each attribute
 * against its tag's allowed list and converts values by key. The MessagePack path splits the data
 * into layout and resource chunks, links resource dictionaries to their parents, then walks the
 * layout tree, repeating a LOOP's children once per resource item. Both paths key attributes by
 * the int value of KEY.
 */
namespace ViewLyt
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using System.IO;
	using MsgPack;

	internal class Parser
	{
		Handler m_handler;

		public Parser ( Handler handler )
		{
			m_handler = handler;
		}

		public void Parse ( byte[] lyt_data, FILE_TYPE filetype )
		{
			IParser parser = null;

			if ( filetype == FILE_TYPE.XML ) {
				parser = new XmlParser ( );
			}
			else {
				parser = new MsgPackParser ( );
			}

			parser.Parse ( lyt_data, m_handler );
		}

		/// <summary>
		/// Reads hex pairs as red, green, blue and optional alpha: "FF800040" gives 255, 128, 0,
		/// 64, and "FF8000" gives alpha 255 because the fourth Substring throws and is caught. Any
		/// failure in the first three pairs, including a null or short string, returns false with
		/// color set to default(Color). Characters after the eighth are ignored.
		/// </summary>
		static bool TryParseColor ( string val, out UnityEngine.Color color )
		{
			byte r, g, b, a;

			try {
				r = byte.Parse ( val.Substring ( 0, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
				g = byte.Parse ( val.Substring ( 2, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
				b = byte.Parse ( val.Substring ( 4, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
			}
			catch {
				color = default ( UnityEngine.Color );
				return false;
			}

			try {
				a = byte.Parse ( val.Substring ( 6, 2 ), System.Globalization.NumberStyles.AllowHexSpecifier );
			}
			catch {
				a = 255;
			}

			color = new UnityEngine.Color32 ( r, g, b, a );
			return true;
		}

		internal interface IParser
		{
			void Parse ( byte[] xml_data, Handler handler );
		}

		internal class XmlParser : IParser
		{
			public XmlParser ( )
			{
			}

			/// <summary>
			/// Element names the XML reader accepts; any other name makes Parse throw
			/// FormatException.
			/// </summary>
			static Dictionary<string, TAG> convtbl_tag = new Dictionary<string, TAG> ( ) {
				{ string.Empty, TAG.NONE },
				{ "base", TAG.BASE },
				{ "img", TAG.IMG },
				{ "text", TAG.TEXT },
				{ "button", TAG.BUTTON },
				{ "ebutton", TAG.EBUTTON },
				{ "number", TAG.NUMBER },
				{ "scr", TAG.SCROLL },
				{ "loop", TAG.LOOP },
				{ "root", TAG.ROOT },
				{ "blank", TAG.BLANK },
			};

			/// <summary>
			/// Attribute names the XML reader accepts. Being listed is not enough:
			/// CheckAttributeInElement also requires the key in the tag's available_attrs entry,
			/// which no entry grants for "tag" or "children".
			/// </summary>
			static Dictionary<string, KEY> convtbl_key = new Dictionary<string, KEY> ( ) {
				{ string.Empty, KEY.NONE },
				{ "tag", KEY.TAG },
				{ "width", KEY.WIDTH },
				{ "height", KEY.HEIGHT },
				{ "color", KEY.COLOR },
				{ "src", KEY.SRC },
				{ "x", KEY.POSX },
				{ "y", KEY.POSY },
				{ "size", KEY.SIZE },
				{ "align", KEY.ALIGN },
				{ "anchor", KEY.ANCHOR },
				{ "space", KEY.SPACE },
				{ "multiline", KEY.MULTILINE },
				{ "text", KEY.TEXT },
				{ "line_space", KEY.LINE_SPACE },
				{ "number", KEY.NUMBER },
				{ "type", KEY.TYPE },
				{ "event", KEY.EVENT },
				{ "lightness_offset", KEY.LIGHTNESS_OFFSET },
				{ "yshift", KEY.YSHIFT },
				{ "bar_x", KEY.BAR_X },
				{ "bar_y", KEY.BAR_Y },
				{ "bar_w", KEY.BAR_W },
				{ "bar_h", KEY.BAR_H },
				{ "bar_color", KEY.BAR_COLOR },
				{ "border_top", KEY.BORDER_TOP },
				{ "border_left", KEY.BORDER_LEFT },
				{ "border_bottom", KEY.BORDER_BOTTOM },
				{ "border_right", KEY.BORDER_RIGHT },
				{ "se", KEY.SE },
				{ "anim", KEY.ANIMATION },
				{ "back_event", KEY.BACK_EVENT },
				{ "fit", KEY.FIT },
				{ "tiled", KEY.TILED },
				{ "centering", KEY.CENTERING },
				{ "name", KEY.RESOURCE_NAME },
				{ "children", KEY.CHILDREN },
			};

			/// <summary>
			/// Enum lookups for attribute values; Parse uses the indexer directly, so an unlisted
			/// value throws KeyNotFoundException.
			/// </summary>
			static readonly Dictionary<string, ANCHOR> convtbl_anchor = new Dictionary<string, ANCHOR> ( ) {
				{ "upper_left", ANCHOR.UPPER_LEFT },
				{ "upper_center", ANCHOR.UPPER_CENTER },
				{ "upper_right", ANCHOR.UPPER_RIGHT },
				{ "middle_left", ANCHOR.MIDDLE_LEFT },
				{ "middle_center", ANCHOR.MIDDLE_CENTER },
				{ "middle_right", ANCHOR.MIDDLE_RIGHT },
				{ "bottom_left", ANCHOR.BOTTOM_LEFT },
				{ "bottom_center", ANCHOR.BOTTOM_CENTER },
				{ "bottom_right", ANCHOR.BOTTOM_RIGHT },
			};

			static readonly Dictionary<string, ALIGN> convtbl_align = new Dictionary<string, ALIGN> ( ) {
				{ "left", ALIGN.LEFT },
				{ "center", ALIGN.CENTER },
				{ "right", ALIGN.RIGHT }
			};

			static readonly Dictionary<string, EVENT> convtbl_event = new Dictionary<string, EVENT> ( ) {
				{ "ok", EVENT.TAP_OK },
				{ "yes", EVENT.TAP_YES },
				{ "no", EVENT.TAP_NO },
				{ "cook_again", EVENT.TAP_COOK_AGAIN },
				{ "clear_counter", EVENT.TAP_CLEAR_COUNTER },
				{ "now", EVENT.TAP_NOW },
				{ "later", EVENT.TAP_LATER },
				{ "next", EVENT.TAP_NEXT },
				{ "return", EVENT.TAP_RETURN },
				{ "detail", EVENT.TAP_DETAIL },
				{ "retry", EVENT.TAP_RETRY },
				{ "remove", EVENT.TAP_REMOVE },
			};

			static readonly Dictionary<string, EBUTTON_TYPE> convtbl_ebtntype = new Dictionary<string, EBUTTON_TYPE> ( ) {
				{ "close", EBUTTON_TYPE.CLOSE },
				{ "ok", EBUTTON_TYPE.OK },
				{ "cancel", EBUTTON_TYPE.CANCEL },
				{ "next", EBUTTON_TYPE.NEXT },
				{ "return", EBUTTON_TYPE.RETURN },
				{ "now", EBUTTON_TYPE.NOW },
				{ "later", EBUTTON_TYPE.LATER },
				{ "clear_counter", EBUTTON_TYPE.CLEAR_COUNTER },
				{ "cook_again", EBUTTON_TYPE.COOK_AGAIN },
				{ "close500x72", EBUTTON_TYPE.CLOSE_500W72H },
				{ "close550x72", EBUTTON_TYPE.CLOSE_550W72H },
				{ "next526x70", EBUTTON_TYPE.NEXT_526W70H },
				{ "return500x72", EBUTTON_TYPE.RETURN_500W72H },
				{ "return596x70", EBUTTON_TYPE.RETURN_596W70H },
			};

			/// <summary>
			/// Per-tag whitelist consulted by CheckAttributeInElement; every tag in convtbl_tag
			/// except NONE has an entry, so the lookup does not miss for a parsed element.
			/// </summary>
			static readonly Dictionary<TAG, KEY[]> available_attrs = new Dictionary<TAG, KEY[]> ( ) {
				{
					TAG.BASE,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.WIDTH, KEY.HEIGHT, KEY.ANCHOR,
						KEY.COLOR, KEY.SRC,
						KEY.RESOURCE_NAME,
						KEY.BORDER_TOP, KEY.BORDER_LEFT, KEY.BORDER_BOTTOM, KEY.BORDER_RIGHT,
						KEY.TILED,
					}
				},
				{
					TAG.IMG,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.WIDTH, KEY.HEIGHT, KEY.ANCHOR,
						KEY.COLOR, KEY.SRC,
						KEY.RESOURCE_NAME,
						KEY.TILED,
					}
				},
				{
					TAG.TEXT,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.WIDTH, KEY.HEIGHT, KEY.ANCHOR,
						KEY.COLOR, KEY.SIZE, KEY.ALIGN, KEY.MULTILINE, KEY.LINE_SPACE, KEY.TEXT,
						KEY.RESOURCE_NAME,
						KEY.FIT,
					}
				},
				{
					TAG.NUMBER,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.ANCHOR,
						KEY.COLOR, KEY.SIZE, KEY.NUMBER,
						KEY.RESOURCE_NAME,
					}
				},
				{
					TAG.BUTTON,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.WIDTH, KEY.HEIGHT, KEY.ANCHOR,
						KEY.COLOR, KEY.SRC,
						KEY.RESOURCE_NAME,
						KEY.EVENT, KEY.LIGHTNESS_OFFSET, KEY.YSHIFT,
						KEY.SE,
					}
				},
				{
					TAG.EBUTTON,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.ANCHOR, KEY.TYPE,
					}
				},
				{
					TAG.SCROLL,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.WIDTH, KEY.HEIGHT, KEY.ANCHOR, KEY.ALIGN, KEY.SPACE,
						KEY.CENTERING,
						KEY.BAR_X, KEY.BAR_Y, KEY.BAR_W, KEY.BAR_H, KEY.BAR_COLOR
					}
				},
				{
					TAG.LOOP,
					new KEY[] {
						KEY.RESOURCE_NAME
					}
				},
				{
					TAG.ROOT,
					new KEY[] {
						KEY.SE, KEY.ANIMATION, KEY.BACK_EVENT
					}
				},
				{
					TAG.BLANK,
					new KEY[] {
						KEY.POSX, KEY.POSY, KEY.WIDTH, KEY.HEIGHT, KEY.ANCHOR,
					}
				},
			};

			/// <summary>
			/// Reads the XML forward only. Any exception from a bad name or value escapes before
			/// EndDocument is called; the finally still closes the reader. Elements without
			/// attributes reach the handler with null attrs.
			/// </summary>
			public void Parse ( byte[] xml_data, Handler handler )
			{
				XmlReader reader = XmlReader.Create ( new StreamReader ( new MemoryStream ( xml_data ) ) );

				try {
					handler.StartDocument ( );

					while ( reader.Read ( ) ) {
						if ( reader.NodeType == XmlNodeType.Element ) {
							string tagname = reader.Name;

							TAG tag = TAG.NONE;
							if ( convtbl_tag.ContainsKey ( tagname ) ) {
								tag = convtbl_tag[tagname];
							}
							else {
								throw new FormatException ( "unknown tag -> " + tagname );
							}

							Dictionary<object,object> attrs = null;

							if ( reader.HasAttributes ) {
								attrs = new Dictionary<object, object> ( );

								for ( int i = 0; i < reader.AttributeCount; i++ ) {
									reader.MoveToAttribute ( i );

									string attrname = reader.Name;

									if ( !convtbl_key.ContainsKey ( attrname ) ) {
										throw new FormatException ( "unknown attribute -> " + attrname );
									}

									KEY key = convtbl_key[attrname];

									// Throws unless this tag's whitelist allows the key, e.g.
									// "event" on an "img" element.
									CheckAttributeInElement ( attrname, tagname );

									object value = null;

									// Converts the raw string by key: coordinates and sizes to
									// float, NUMBER to int, flags through bool.Parse, colors
									// through TryParseColor, names and text kept as strings, and
									// enum-valued keys through the tables above. The default
									// branch is reached only by a listed key with no conversion
									// here.
									switch ( key ) {
									case KEY.WIDTH:
									case KEY.HEIGHT:
									case KEY.POSX:
									case KEY.POSY:
									case KEY.SIZE:
									case KEY.SPACE:
									case KEY.LINE_SPACE:
									case KEY.LIGHTNESS_OFFSET:
									case KEY.YSHIFT:
									case KEY.BAR_X:
									case KEY.BAR_Y:
									case KEY.BAR_W:
									case KEY.BAR_H:
									case KEY.BORDER_TOP:
									case KEY.BORDER_LEFT:
									case KEY.BORDER_BOTTOM:
									case KEY.BORDER_RIGHT:
										// float.Parse and int.Parse use the invariant culture's
										// number format.
										value = float.Parse ( reader.Value, System.Globalization.CultureInfo.InvariantCulture );
										break;

									case KEY.NUMBER:
										value = int.Parse ( reader.Value, System.Globalization.CultureInfo.InvariantCulture );
										break;

									case KEY.MULTILINE:
									case KEY.ANIMATION:
									case KEY.FIT:
									case KEY.TILED:
									case KEY.CENTERING:
										value = bool.Parse ( reader.Value );
										break;

									case KEY.COLOR:
									case KEY.BAR_COLOR:
										UnityEngine.Color color = default ( UnityEngine.Color );
										TryParseColor ( reader.Value, out color );

										// A failed color parse is not reported; the stored value
										// is the default(Color) that TryParseColor assigns.
										value = color;
										break;

									case KEY.SRC:
									case KEY.TEXT:
									case KEY.RESOURCE_NAME:
									case KEY.SE:
										value = reader.Value;
										break;

									case KEY.ANCHOR:
										value = convtbl_anchor[reader.Value];
										break;

									case KEY.TYPE:
										value = convtbl_ebtntype[reader.Value];
										break;

									case KEY.EVENT:
									case KEY.BACK_EVENT:
										value = convtbl_event[reader.Value];
										break;

									case KEY.ALIGN:
										value = convtbl_align[reader.Value];
										break;
									default:
										throw new FormatException ( "unsupported attribute -> " + attrname );
									}

									// The key is boxed as an int, matching the int keys the
									// MessagePack path looks up, so handlers read both formats the
									// same way.
									attrs.Add ( (int)key, value );
								}

								// Returns to the element node; IsEmptyElement below is only true
								// while the reader sits on the element itself, so skipping this
								// would lose the EndElement for self-closing tags that have
								// attributes.
								reader.MoveToElement ( );
							}

							// LOOP elements are not reported, so in XML their children appear
							// directly under the loop's parent, once each.
							if ( tag != TAG.LOOP ) {
								handler.StartElement ( tag, attrs );
							}

							// A self-closing element yields no EndElement node from XmlReader, so
							// its end is reported here to keep Start/End calls paired.
							if ( reader.IsEmptyElement ) {
								handler.EndElement ( tag );
							}
						}
						else if ( reader.NodeType == XmlNodeType.EndElement ) {
							TAG tag = TAG.NONE;
							if ( convtbl_tag.ContainsKey ( reader.Name ) ) {
								tag = convtbl_tag[reader.Name];
							}

							if ( tag != TAG.LOOP ) {
								handler.EndElement ( tag );
							}
						}
					}

					handler.EndDocument ( );
				}
				finally {
					reader.Close ( );
				}
			}

			void CheckAttributeInElement ( string attrname, string tagname )
			{
				KEY key = convtbl_key[attrname];
				TAG tag = convtbl_tag[tagname];

				string message = null;

				if ( !available_attrs[tag].Contains ( key ) ) {
					message = "not available \"" + attrname + "\" attribute in \"" + tagname + "\" tag.";
				}

				if ( message != null ) {
					throw new FormatException ( message );
				}
			}
		}

		internal class MsgPackParser : IParser
		{
			public MsgPackParser ( )
			{
			}

			/// <summary>
			/// Key under which ParseResources stores each resource dictionary's enclosing
			/// dictionary and SearchResource follows upward.
			/// </summary>
			const int RESOURCE_PARENT_KEY = int.MaxValue;

			Handler m_handler;
			/// <summary>
			/// Current resource scope for lookups; ParseElement swaps it to each loop item and
			/// restores it afterwards.
			/// </summary>
			Dictionary<object, object> m_res;

			/// <summary>
			/// Chunks are collected first, and resources are linked before the layout walk because
			/// ConvertAttrs searches them. With no resource chunk, m_res is null and every resource
			/// lookup returns null.
			/// </summary>
			public void Parse ( byte[] chunk_data, Handler handler )
			{
				m_handler = handler;

				Chunk.Parser chunk_parser = new Chunk.Parser ( );
				ChunkDocument document = new ChunkDocument ( );

				chunk_parser.Parse ( chunk_data, document );

				m_res = ParseResources ( document.resource );

				m_handler.StartDocument ( );

				ParseElement ( document.layout );

				m_handler.EndDocument ( );
			}

			/// <summary>
			/// Each element is a dictionary holding an int KEY.TAG, a KEY.ATTRS dictionary and an
			/// optional KEY.CHILDREN array.
			/// </summary>
			void ParseElement ( Dictionary<object,object> element )
			{
				TAG tag = (TAG)(int)element[(int)KEY.TAG];
				Dictionary<object,object> attrs = element[(int)KEY.ATTRS] as Dictionary<object,object>;

				// Expands a loop only if the current scope itself holds the named resource (parent
				// scopes are not searched here) and the element has children; otherwise the loop
				// is reported like any other element. E.g. a resource array of 3 items and 2
				// layout children emit 6 element trees, grouped item by item.
				if ( tag == TAG.LOOP && attrs.ContainsKey ( (int)KEY.RESOURCE_NAME ) && m_res != null && m_res.ContainsKey ( (int)attrs[(int)KEY.RESOURCE_NAME] ) && element.ContainsKey ( (int)KEY.CHILDREN ) ) {
					Dictionary<object,object> res = m_res;
					object[] res_child = m_res[attrs[(int)KEY.RESOURCE_NAME]] as object[];
					object[] lyt_child = element[(int)KEY.CHILDREN] as object[];

					foreach ( object item in res_child ) {
						// Each item becomes the scope, so lookups inside the children resolve
						// against it first and then through its parent link.
						m_res = item as Dictionary<object, object>;

						foreach ( object child in lyt_child ) {
							ParseElement ( (Dictionary<object, object>)child );
						}
					}

					// Restores the outer scope so elements after the loop resolve resources as
					// before it.
					m_res = res;
				}
				else {
					ConvertAttrs ( attrs );
					m_handler.StartElement ( tag, attrs );

					if ( element.ContainsKey ( (int)KEY.CHILDREN ) ) {
						object[] children = element[(int)KEY.CHILDREN ] as object[];

						foreach ( object child in children ) {
							ParseElement ( (Dictionary<object,object>)child );
						}
					}

					m_handler.EndElement ( tag );
				}
			}

			/// <summary>
			/// Rewrites MessagePack raw values in place: byte arrays for colors become Color, byte
			/// arrays for TEXT, SRC and SE become UTF-8 strings, and values that are not byte
			/// arrays are left untouched.
			/// </summary>
			void ConvertAttrs ( Dictionary<object,object> attrs )
			{
				// color
				foreach ( KEY color_key in new KEY[] { KEY.COLOR, KEY.BAR_COLOR } ) {
				if ( attrs.ContainsKey ( (int)color_key ) ) {
					byte[] colorstr = attrs[(int)color_key] as byte[];

					if ( colorstr != null ) {
						UnityEngine.Color color = UnityEngine.Color.white;

						string colorstr_string = System.Text.Encoding.UTF8.GetString ( colorstr );

						// The failure is only logged; the attribute still receives the
						// default(Color) assigned by TryParseColor.
						if ( !TryParseColor ( colorstr_string, out color ) ) {
							DebugUtil.LogError ( "ViewLyt.MsgPackParser.ConvertAttrs: could not parse color -> " + colorstr_string );
						}

						attrs[(int)color_key] = color;
					}
				}
				}

				KEY[] str_keys = new KEY[] { KEY.TEXT, KEY.SRC, KEY.SE };

				foreach ( var key in str_keys ) {
					if ( attrs.ContainsKey ( (int)key ) ) {
						byte[] str = attrs[(int)key] as byte[];

						if ( str != null ) {
							attrs[(int)key] = System.Text.Encoding.UTF8.GetString ( str );
						}
					}
				}

				// RESOURCE_NAME holds an int id resolved through the scope chain. The result
				// replaces TEXT if present, else NUMBER if present, else SRC, and only when a
				// value was found and that attribute already exists. E.g. {RESOURCE_NAME: 7, TEXT:
				// "x"} in a scope mapping 7 to the bytes of "Hi" ends with TEXT "Hi". SRC and TEXT
				// resources must be byte arrays; NUMBER values are stored as they are.
				if ( attrs.ContainsKey ( (int)KEY.RESOURCE_NAME ) ) {
					int key = (int)attrs[(int)KEY.RESOURCE_NAME];
					object res_val = SearchResource ( key, m_res );
					KEY res_key = KEY.SRC;

					if ( attrs.ContainsKey ( (int)KEY.TEXT ) ) {
						res_key = KEY.TEXT;
					}
					else if ( attrs.ContainsKey ( (int)KEY.NUMBER ) ) {
						res_key = KEY.NUMBER;
					}

					if ( res_val != null && attrs.ContainsKey ( (int)res_key ) ) {
						if ( res_key == KEY.SRC || res_key == KEY.TEXT ) {
							attrs[(int)res_key] = System.Text.Encoding.UTF8.GetString ( (byte[])res_val );
						}
						else {
							attrs[(int)res_key] = res_val;
						}
					}
				}
			}

			/// <summary>
			/// Checks the given dictionary, then follows RESOURCE_PARENT_KEY links upward; e.g. a
			/// loop item without key 7 defers to the dictionary holding its array. Returns null for
			/// a null scope or once a dictionary has no parent link.
			/// </summary>
			object SearchResource ( int key, Dictionary<object,object> res )
			{
				if ( res == null ) {
					return null;
				}

				// search the parent resource if there is no value for key
				if ( res.ContainsKey ( key ) ) {
					return res[key];
				}
				else {
					if ( res.ContainsKey ( RESOURCE_PARENT_KEY ) ) {
						return SearchResource ( key, res[RESOURCE_PARENT_KEY] as Dictionary<object,object> );
					}
					else {
						return null;
					}
				}
			}

			/// <summary>
			/// Adds a parent link to every dictionary that is an array element, pointing at the
			/// nearest dictionary enclosing that array; the root and dictionaries stored directly
			/// as dictionary values get none. Every array element must be a dictionary, else
			/// child_dict is null and Add throws. Returns the same root, now linked.
			/// </summary>
			Dictionary<object,object> ParseResources ( object obj )
			{
				return Traverse ( obj, null, ( object child, object parent ) => {
					Dictionary<object,object> child_dict = child as Dictionary<object,object>;

					child_dict.Add ( RESOURCE_PARENT_KEY, parent );
				} ) as Dictionary<object,object>;
			}

			/// <summary>
			/// Depth-first: a dictionary's values are visited with that dictionary as parent, while
			/// an array's elements keep the array's parent. The callback runs for an element only
			/// after its own subtree is done, so no dictionary is changed while it is being
			/// enumerated.
			/// </summary>
			object Traverse ( object obj, object parent, Action<object, object> callback )
			{
				if ( obj is Dictionary<object, object> ) {
					Dictionary<object, object> parent_dict = obj as Dictionary<object,object>;

					foreach ( KeyValuePair<object, object> pair in parent_dict ) {
						Traverse ( pair.Value, obj, callback );
					}
				}
				else if ( obj is object[] ) {
					object[] children = obj as object[];

					for ( int i = 0; i < children.Length; i++ ) {
						object child = Traverse ( children[i], parent, callback );

						if ( callback != null ) {
							callback ( child, parent );
						}
					}
				}

				return obj;
			}

			/// <summary>
			/// Chunk.Handler that keeps the unpacked layout and resource chunks by id; unknown ids
			/// are logged and skipped, and a repeated id replaces the earlier value.
			/// </summary>
			internal class ChunkDocument : Chunk.Handler
			{
				const uint LAYOUT = 0x54594c56;
				const uint RESOURCE = 0x53455256;

				public Dictionary<object,object> layout;
				public Dictionary<object, object> resource;

				public ChunkDocument ( )
				{
				}

				public void StartChunk ( uint type, byte[] data )
				{
					CustomBoxingPacker boxing = new CustomBoxingPacker ( );

					switch ( type ) {
					case LAYOUT:
						layout = boxing.Unpack ( data ) as Dictionary<object, object>;
						break;
					case RESOURCE:
						resource = boxing.Unpack ( data ) as Dictionary<object, object>;
						break;
					default:
						DebugUtil.LogError ( "unsupported chunk type -> " + type );
						break;
					}
				}
			}
		}
	}
}
