/*
 * Shows a shop name in a framed text and shrinks it uniformly so it fits a fixed width.
 */
using UnityEngine;

public class GaugeShopName : MonoBehaviour
{
  private UIFramedText m_text;
  private readonly float m_max_width = 320.0f;

  // Use this for initialization
  void Start()
  {
    m_text = this.GetComponent<UIFramedText>();
  }
	
  // Update is called once per frame
  void Update()
  {

  }

  public void SetName(string shop_name)
  {
    if ( m_text == null )
    {
      m_text = this.GetComponent<UIFramedText>();
    }

    if ( shop_name != null )
    {
      m_text.Text = shop_name;
    }
    else
    {
      m_text.Text = string.Empty;
    }

    // Text wider than 320 is scaled down to fit: a width of 400 gives a ratio of 0.8. Narrower
    // text goes back to scale 1.
    if ( m_text.Width > m_max_width )
    {
      float ratio = m_max_width/ m_text.Width;
      m_text.transform.localScale = new Vector3( ratio, ratio, 1.0f );
    }
    else
    {
      m_text.transform.localScale = Vector3.one;
    }
  }
}
