using UnityEngine;

public class FadeManager: MonoBehaviour
{
	GUIStyle m_BackgroundStyle;  // Style for background tiling
	Texture2D m_FadeTexture;     // 1x1 background texture
	Color m_CurrentScreenOverlayColor; // default starting color: black and fully transparent;
	Color m_TargetScreenOverlayColor;  // default target color: black and fully transparent	
	Color m_DeltaColor;          // the delta-color is based on the fade speed
	int m_FadeGUIDepth;          // make sure this texture is drawn on top

	float m_fStartTime;
	bool  m_bRealTime;

	private const float DELTA_LIMIT = 0.05f;

	void Start()
	{
		// Setup the texture, style and initial color
		m_BackgroundStyle = new GUIStyle();
		m_FadeTexture = new Texture2D(1, 1);
		m_CurrentScreenOverlayColor = Color.clear;
		m_TargetScreenOverlayColor = Color.clear;
		m_DeltaColor = Color.clear;
		// Lower GUI.depth draws later, so this overlay stays above other GUI.
		m_FadeGUIDepth = -1000;

		// Set the texture so the style renders with it
		m_BackgroundStyle.normal.background = m_FadeTexture;
		SetScreenOverlayColor(m_CurrentScreenOverlayColor);

		// Seed the timer so the first OnGUI() does not count all the time since startup.
		m_fStartTime = Time.realtimeSinceStartup;
		m_bRealTime = true;

		Fade.Initialize(this);
	}

	void OnDestroy()
	{
		Fade.Terminate();
	}

	void OnGUI()
	{
		// calculate delta-Time since last OnGUI() call
		float fDeltaTime = Time.realtimeSinceStartup - m_fStartTime;

		// Step the overlay color towards the target color
		if( m_CurrentScreenOverlayColor != m_TargetScreenOverlayColor )
		{
			// With game time the step is capped at 0.05 s, so a long stall slows the fade instead
			// of skipping it.
			if( !m_bRealTime && (fDeltaTime > DELTA_LIMIT) )
			{ //limit timedelta
				fDeltaTime = DELTA_LIMIT;
			}

			// Every channel decides when to snap. Once each remaining gap is no larger than one
			// step, jump to the exact target so the fade never overshoots; e.g. a 0.5 s fade from
			// clear to black steps alpha by 2 × 0.016 = 0.032 per call.
			if( WithinStep(m_CurrentScreenOverlayColor.r-m_TargetScreenOverlayColor.r, m_DeltaColor.r*fDeltaTime) &&
			    WithinStep(m_CurrentScreenOverlayColor.g-m_TargetScreenOverlayColor.g, m_DeltaColor.g*fDeltaTime) &&
			    WithinStep(m_CurrentScreenOverlayColor.b-m_TargetScreenOverlayColor.b, m_DeltaColor.b*fDeltaTime) &&
			    WithinStep(m_CurrentScreenOverlayColor.a-m_TargetScreenOverlayColor.a, m_DeltaColor.a*fDeltaTime) ) 
			{//when difference is too small 
				m_CurrentScreenOverlayColor = m_TargetScreenOverlayColor;
				SetScreenOverlayColor( m_CurrentScreenOverlayColor);
				m_DeltaColor = Color.clear;
			}
			else
			{
				SetScreenOverlayColor(m_CurrentScreenOverlayColor + m_DeltaColor * fDeltaTime);
			}
		}
		
		// Only draw the texture if it is actually visible at all.
		if( m_CurrentScreenOverlayColor.a > 0.0f )
		{
			GUI.depth = m_FadeGUIDepth;
			// Starting at -10 keeps the screen edges covered.
			GUI.Label( new Rect( -10, -10, Screen.width + 10 , Screen.height + 10 ), m_FadeTexture, m_BackgroundStyle );
		}
		
		//update timer
		m_fStartTime = Time.realtimeSinceStartup;
	}

	private static bool WithinStep( float fGap, float fStep )
	{
		return Mathf.Abs(fGap) <= Mathf.Abs(fStep);
	}

	public void SetScreenOverlayColor( Color newScreenOverlayColor )
	{
		m_CurrentScreenOverlayColor = newScreenOverlayColor;
		
		// Set the pixel data
		m_FadeTexture.SetPixel( 0, 0, m_CurrentScreenOverlayColor);
		
		// Apply the updated texture
		m_FadeTexture.Apply();
		
		//Stop fading if we are are faded in/out
		if (m_TargetScreenOverlayColor == newScreenOverlayColor)
		{
			m_DeltaColor = Color.clear;
		}
	}

	public void StartFade( Color newScreenOverlayColor , float fadeTime , bool bRealTime = false )
	{
		m_TargetScreenOverlayColor = newScreenOverlayColor;

		// Zero or negative times apply the colour at once.
		if( fadeTime <= 0.0f )
		{ //fadeIn instantly
			m_DeltaColor = Color.clear;
			SetScreenOverlayColor( newScreenOverlayColor );
		}
		else
		{
			//calculate Color delta according to fade time
			m_DeltaColor = (m_TargetScreenOverlayColor-m_CurrentScreenOverlayColor)/fadeTime;
			m_bRealTime = bRealTime;
		}
	}
	
	public bool IsFading()
	{	//check if target color reached or not
		if( m_CurrentScreenOverlayColor != m_TargetScreenOverlayColor ) 
			return true;
		else 
			return false;
	}

	public Color GetScreenColor()
	{
		return m_CurrentScreenOverlayColor;
	}
}
