/*
 * Shows a scenario-driven choice menu. Scenario commands first reset the item list and its
 * settings, then add item texts, then show one button per item over a full-screen background
 * panel. A click stores the chosen index as a scenario local value under a label-based key and
 * fades the other buttons out. One second later the chosen button fades out too. Meanwhile a
 * four-step state, read by Update and IsBlockInterpret, holds the interpreter until that button is
 * destroyed. The chosen index is the worker's return value, and a replay whose choice is not
 * replayable reuses the stored index without showing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectWindow : MonoBehaviour, IScenarioWorker {
  /// <summary>
  /// Joined with the label from InitItems to form the local-value key, e.g. label "A" gives
  /// "Sel:A"; Select writes it and Show(args) reads it back on replay.
  /// </summary>
  private const string VALUE_PREFIX_SELECT_LABEL = "Sel:";

  /// <summary>
  /// NOT_ACTIVE lets the interpreter run; ACTIVE waits for a click, SELECT_WAIT covers the
  /// one-second delay after it, and HIDING lasts until the chosen button's object is gone.
  /// </summary>
  private enum STEP {
    NOT_ACTIVE,
    ACTIVE,
    SELECT_WAIT,
    HIDING,
  }
  private STEP m_step;

  [SerializeField]
  private GameObject m_buttonPrefab;
  [SerializeField]
  private int m_itemHeight;
  [SerializeField]
  private int m_itemMargin;

  private List<GameObject> m_buttons;
  private List<string> m_selectItems;
  private int m_selectedIdx;
  private string m_selectLabel;
  private bool m_selectableReplay;
  private ScenarioDefinition.TEXT_MODE m_textMode;
  private int m_optionValue;

  private UIPanel m_bgPanel;
  private UIButton m_bgButton;

  private void Start () {
  }

  private void Update () {
    switch( m_step ) {
    case STEP.NOT_ACTIVE:	NotActiveStep();	break;
    case STEP.ACTIVE:		ActiveStep();		break;
    case STEP.SELECT_WAIT:	SelectWaitStep();	break;
    case STEP.HIDING:		HidingStep();		break;
    }
  }

  private void NotActiveStep() {
  }

  private void ActiveStep() {
  }

  private void SelectWaitStep() {
  }

  private void HidingStep() {
    // Unity's overloaded == reports a destroyed object as null, so this waits until the Destroy
    // queued by SelectAnimation's dismissal has taken effect before releasing the interpreter.
    if( m_buttons[m_selectedIdx] != null ) {
      return;
    }

    m_step = STEP.NOT_ACTIVE;
  }

  private void AddItem( object item ) {
    string message = null;

    // Numbers are text IDs; float and double are truncated toward zero, so 3.9 looks up ID 3.
    // Items that yield no text, including failed lookups, are dropped rather than added as null.
    if( item is int ) {
      message = Id2StrWithEval( (int)item );
    } else if( item is float ) {
      message = Id2StrWithEval( (int)(float)item );
    } else if( item is double ) {
      message = Id2StrWithEval( (int)(double)item );
    } else if( item is string ) {
      message = (string)item;
    } else {
      DebugUtil.LogError( "invalid type: " + item.GetType() );
    }

    if( message != null ) {
      message = StringUtil.ReplaceTalkMessage( message );
      m_selectItems.Add( message );
    }
  }

  private void Show() {
    m_selectedIdx = 0;

    int itemCount = m_selectItems.Count;
    if( itemCount <= 0 ) {
      return;
    }

    // Centres the stack on the Root: with height 80, margin 20 and 3 items, total is 280,
    // adjHeight is 140-40=100 and shift is 100, so buttons sit at y=100, 0 and -100.
    int totalHeight = m_itemHeight * itemCount + m_itemMargin * (itemCount-1);
    int adjHeight   = (int)( totalHeight * 0.5f - m_itemHeight * 0.5f );
    int shiftHeight = m_itemHeight + m_itemMargin;

    m_buttons.Clear();

    for( int i=0; i<itemCount; i++ ) {
      GameObject item = Instantiate( m_buttonPrefab ) as GameObject;
      m_buttons.Add( item );

      GameObject button = item.transform.Find( "Button" ).gameObject;
      var uiBtn = button.GetComponent<UIButton>();
      // The index is stored on the button and read back inside the delegate, so each button
      // reports its own position in m_selectItems.
      uiBtn.Data = i;
      uiBtn.SetInputDelegate( ( ref POINTER_INFO ptr ) => {
        // The delegate sees every pointer event; only the one matching the button's configured
        // trigger counts as a selection.
        if( ptr.evt == uiBtn.whenToInvoke ) {
          ReqSelect( (int)uiBtn.Data );
        }
      } );

      item.transform.parent        = transform.Find( "Root" ).transform;
      item.transform.localPosition = Vector3.zero;
      item.transform.localRotation = Quaternion.identity;
      item.transform.localScale    = Vector3.one;

      button.transform.localPosition = new Vector3( 0, adjHeight - i*shiftHeight, 0 );

      string message = m_selectItems[i];
      SpriteText text    = button.transform.Find( "Text" ).GetComponent<SpriteText>();
      SpriteText shadow  = button.transform.Find( "Text/Shadow" ).GetComponent<SpriteText>();
      text.Text   = message;
      shadow.Text = message;
    }

    // An empty list returns before this with the step unchanged, so no background appears and the
    // result is the reset index 0.
    m_bgPanel.active = true;
    m_bgPanel.BringIn();

    m_step = STEP.ACTIVE;
  }

  private string Id2StrWithEval( int textId ) {
    string message = null;

    switch( m_textMode ) {
    case ScenarioDefinition.TEXT_MODE.SCRIPT_TEXT:
      ScenarioTextResource textRes = ScenarioCore.GetInstance().GetCurrentTextResource();
      if( textRes == null ) {
	return null;
      }
      ScenarioTextResource.Entry entry = textRes.GetEntry( textId );
      message = entry.message;
      break;

    case ScenarioDefinition.TEXT_MODE.TXTRES_NICKNAME:
      if( IdolWork.IsValidIdolID( m_optionValue ) == false ) {
	DebugUtil.LogError( "invalid idol id: " + m_optionValue );
	return null;
      }
      message = TextResource.GetIdolNickname( m_optionValue, textId );
      break;
    }

    return message;
  }

  /// <summary>
  /// Records the choice and plays the confirm sound without touching any buttons, so it also serves
  /// the replay path where no window is shown.
  /// </summary>
  public void Select( int index ) {
    DebugUtil.Log( "### selected ###" );

    m_selectedIdx = index;
    ScenarioCore.GetInstance().SetLocalValue( VALUE_PREFIX_SELECT_LABEL + m_selectLabel, m_selectedIdx );

    var sound = SoundWorker.GetRegisteredInstance();
    sound.PlaySe( "SE_SYS_TOUCH_OK", 0f );
  }

  public void ReqSelect( int index ) {
    Select( index );

    for( int i=0; i<m_buttons.Count; i++ ) {
      if( i == index ) {
	continue;
      }
      DismissAndDestroy( m_buttons[i].GetComponent<UIPanel>() );
    }

    // The chosen button stays visible but stops taking input, so a second click cannot call
    // ReqSelect again during the one-second wait.
    m_buttons[m_selectedIdx].GetComponentInChildren<UIButton>().controlIsEnabled = false;

    StartCoroutine( SelectAnimation() );
    m_step = STEP.SELECT_WAIT;

    m_bgPanel.Dismiss();
    m_bgPanel.AddTempTransitionDelegate( (UIPanelBase panel, EZTransition transition) => {
      m_bgPanel.gameObject.SetActive( false );
    } );
  }

  private IEnumerator SelectAnimation() {
    yield return new WaitForSeconds( 1.0f );

    DismissAndDestroy( m_buttons[m_selectedIdx].GetComponent<UIPanel>() );
    m_step = STEP.HIDING;
  }

  private void DismissAndDestroy( UIPanel target ) {
    target.Dismiss();
    target.AddTempTransitionDelegate( (UIPanelBase panel, EZTransition transition) => {
      Destroy( target.gameObject );
    });
  }

  public static void AttachWorkerClass( ScenarioCore core ) {
    core.EventHandler += ScenarioEventHandler;
  }

  public static void DetachWorkerClass( ScenarioCore core ) {
    core.EventHandler -= ScenarioEventHandler;
  }

  private static IScenarioWorker GetInstance() {
    return GameObject.Find( "SelectWindow" ).GetComponent<SelectWindow>();
  }

  public static SelectWindow GetRegisteredInstance() {
    // Registers under the executing assembly's name; RegisterWorker receives the GetInstance
    // lookup of the scene object named SelectWindow.
    var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
    return ScenarioCore.GetInstance().RegisterWorker(
      assemblyName,
      GetInstance
    ) as SelectWindow;
  }

  private static void ScenarioEventHandler( ScenarioCore core, ScenarioDefinition.Command command, object[] args ) {
    IScenarioWorker worker = null;

    // InitSelectItems clears the list, so items are added after it and before ShowSelectWindow;
    // the returned worker is handed to the core as the source of the return value.
    switch( command ) {
    case ScenarioDefinition.Command.AddSelectItem:
      worker = GetRegisteredInstance().AddItem( args ); break;
    case ScenarioDefinition.Command.InitSelectItems:
      worker = GetRegisteredInstance().InitItems( args ); break;
    case ScenarioDefinition.Command.ShowSelectWindow:
      worker = GetRegisteredInstance().Show( args ); break;
    }

    if( worker != null ) {
      core.SetRetValWorker( worker );
    }
  }

  /////////////////////////////////////////////////////////////////////////
  // IScenarioWorker
  /////////////////////////////////////////////////////////////////////////
  public void InitAsScenarioWorker( ScenarioCore core ) {
    m_step = STEP.NOT_ACTIVE;
    m_buttons = new List<GameObject>();
    m_selectItems = new List<string>();
    m_selectedIdx = 0;
    m_selectLabel = null;
    m_selectableReplay = false;
    m_textMode = ScenarioDefinition.TEXT_MODE.SCRIPT_TEXT;
    m_optionValue = 0;

    // Sizes the background button to cover the HUD view: twice the orthographic size is the
    // visible height, and dividing by the button's world Y scale gives local units; e.g. size 1
    // and scale 0.0025 give height 800, and aspect 1.5 gives width 1200.
    Camera hudCam = GameObject.Find( "HUDCamera" ).GetComponent<Camera>();
    Transform bgTransform = transform.Find("Root/Bg");
    Transform btnTransform = bgTransform.Find("Button");
    m_bgPanel = bgTransform.GetComponent<UIPanel>();
    m_bgButton = btnTransform.GetComponent<UIButton>();

    float parentScale = 1.0f / btnTransform.localToWorldMatrix[1,1];
    float unscaledHeight = hudCam.orthographicSize * 2.0f * parentScale;
    float unscaledWidth = unscaledHeight * hudCam.aspect;
    m_bgButton.SetSize( unscaledWidth, unscaledHeight );

    m_bgPanel.gameObject.SetActive( false );
  }

  public void TermAsScenarioWorker() {
    m_bgPanel.gameObject.SetActive( false );

    foreach( GameObject button in m_buttons ) {
      Destroy( button );
    }
    m_buttons = null;
    m_selectItems = null;
  }

  public bool IsBlockInterpret() {
    bool ret = false;
    switch( m_step ) {
    case STEP.NOT_ACTIVE:	break;
    case STEP.ACTIVE:		ret = true; break;
    case STEP.SELECT_WAIT:	ret = true; break;
    case STEP.HIDING:		ret = true; break;
    }
    return ret;
  }

  public object GetRetValue() {
    return m_selectedIdx;
  }

  public IScenarioWorker AddItem( object[] args ) {
    var item = args[0];
    // Accepts one number or string, an object array, or a List<object> of them; nesting is one
    // level deep, since inner arrays reach the scalar AddItem and are logged as invalid.
    if( item is int || item is float || item is double || item is string ) {
      AddItem( item );
    } else if( item.GetType().IsArray ) {
      foreach( object type in (object[])item ) {
        AddItem( type );
      }
    } else if( item.GetType().IsGenericType && typeof( List<> ).IsAssignableFrom( item.GetType().GetGenericTypeDefinition() ) ) {
      // はては List
      foreach( object type in (List<object>)item ) {
        AddItem( type );
      }
    } else {
      DebugUtil.LogError( "invalid item type: " + item.GetType() );
    }
    return this;
  }

  public IScenarioWorker InitItems( object[] args ) {
    string label;
    // Each argument is converted on its own; a missing or unconvertible one is logged and
    // replaced: label empty, replay flag 1 (replayable), text mode 0, option 0. Mode and option
    // may be omitted.
    try { label = (string)Convert.ChangeType( args[0], typeof(string) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      label = string.Empty;
    }

    int bReplay;
    try { bReplay = (int)Convert.ChangeType( args[1], typeof(int) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      bReplay = 1;
    }

    int textMode;
    try { textMode = args.Length < 3 ? 0 : (int)Convert.ChangeType( args[2], typeof(int) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      textMode = 0;
    }

    int option;
    try { option = args.Length < 4 ? 0 : (int)Convert.ChangeType( args[3], typeof(int) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      option = 0;
    }

    m_selectItems.Clear();
    m_selectLabel = label;
    // Only exactly 1 makes the choice selectable again in replay; any other number reuses the
    // stored choice.
    m_selectableReplay = (bReplay == 1);
    m_textMode = (ScenarioDefinition.TEXT_MODE)textMode;
    m_optionValue = option;

    foreach( GameObject button in m_buttons ) {
      Destroy( button );
    }

    return this;
  }

  public IScenarioWorker Show( object[] args ) {
    var core = ScenarioCore.GetInstance();

    core.ScenarioController.SetSkip( false );

    // Without a stored value for this label the replay picks index 0; this path never leaves
    // NOT_ACTIVE, so it does not block.
    if( core.IsReplay && m_selectableReplay == false ) {
      string localKey = VALUE_PREFIX_SELECT_LABEL + m_selectLabel;
      int localIndex = ( core.LocalValuesExists( localKey ) ) ? (int)core.GetLocalValue( localKey ) : 0;
      Select( localIndex );
    } else {
      Show();
    }

    return this;
  }
}
