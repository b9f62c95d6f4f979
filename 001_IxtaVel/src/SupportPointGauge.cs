/*
 * Shows progress through point ranks by clipping a gauge sprite from its left edge to a computed
 * end point. Each entry of m_borders stands for one equal-width segment. SetPoint turns points
 * into a segment index and a fraction and redraws at once; Update redraws once more when flagged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupportPointGauge : MonoBehaviour
{
    [SerializeField]
    protected UINumber[] m_borders;
    [SerializeField]
    protected PackedSprite m_gauge;

    private KeyValuePair<int, float> m_kvpRankProgress;
    
    protected bool m_bShouldUpdate;

    public void SetPoint(int nPoint)
    {
        // The key is compared against the segment count and the value is used as the fraction of
        // the current segment.
        m_kvpRankProgress = IdolWork.GetCurrentRankProgress(nPoint);
        m_bShouldUpdate = true;
        UpdateGauge();
    }

    public void Awake()
    {
        m_bShouldUpdate = true;
    }

    public void UpdateGauge()
    {
        //最後まで行ってたら他は考えなくていい
        if (m_kvpRankProgress.Key == m_borders.Length)
        {
            // When the index reaches the segment count, the gauge is shown unclipped and full.
            m_gauge.Unclip();
            return;
        }

        float fSizeY = m_gauge.height;
        float fSizeX = m_gauge.width;
        float fPerWidth = fSizeX / m_borders.Length;
        
        // For example, a width of 300 with 3 segments gives 100 per segment. Key 1 with value 0.5
        // ends at -150 + 100 + 50 = 0, the middle of the gauge.
        float fEndPoint = -fSizeX * 0.5f + m_kvpRankProgress.Key * fPerWidth + m_kvpRankProgress.Value * fPerWidth;

        Rect3D r3 = new Rect3D();
        // The points start at the gauge's left edge (-width/2), run along the top to the end
        // point, and go down to -height/2.
        r3.FromPoints(new Vector3(-fSizeX * 0.5f, fSizeY, 0),
                      new Vector3(fEndPoint, fSizeY, 0),
                      new Vector3(-fSizeX * 0.5f, -fSizeY * 0.5f, 0));


        r3.MultFast(m_gauge.transform.localToWorldMatrix);
        m_gauge.ClippingRect = r3;
    }

    public void Update()
    {
        // The flag set in Awake makes the first frame redraw, and it is cleared after one redraw.
        if (m_bShouldUpdate)
        {
            UpdateGauge();
            m_bShouldUpdate = false;
        }
    }
}
