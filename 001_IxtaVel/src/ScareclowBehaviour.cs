/*
 * Keeps a stationary NPC that records its starting position, rotation and animation in Awake so
 * RestoreState can return to them, then faces a fixed diagonal. PopText shows a speech bubble and
 * starts a countdown; Update, when not paused, reduces it by game delta time and on expiry removes
 * the bubble and raises OnDestroyPop. While a LookAt target is set, the NPC turns on the
 * horizontal plane to face it each frame.
 */
using UnityEngine;
using System.Collections;

// 驚かすNPC
public class ScareclowBehaviour : MonoBehaviour {
    public delegate void Callback(ScareclowBehaviour Scareclow);

    Character m_character;
    GameObject m_lookat;    // 向く方向

    // RestoreState関係
    Vector3 m_backup_localPos;
    Quaternion m_backup_localRot;
    Character.Anim m_backup_anim;
    string m_backup_anim_name;

    // ポップテキストを表示する時間
    float m_pop_time;

    public event Callback OnDestroyPop;

	public void PopText(string words, float pop_time = 0.0f)
    {
        m_character.PopText(words);
        // Zero means use the configured NPC message display time instead of a caller-given
        // duration.
        if (pop_time == 0.0f)
        {
            m_pop_time = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME);
        }
        else
        {
            m_pop_time = pop_time;
        }
    }

    public void LookAt(GameObject obj)
    {
        m_lookat = obj;
    }

    public void RestoreState()
    {
        transform.localPosition = m_backup_localPos;
        transform.localRotation = m_backup_localRot;
        m_character.PlayAnim(m_backup_anim, m_backup_anim_name);
        m_lookat = null;
    }

    void Awake()
    {
        m_character = GetComponentInChildren<Character>();

        m_backup_localPos = transform.localPosition;
        m_backup_localRot = transform.localRotation;
        m_backup_anim = m_character.GetAnim();
		m_backup_anim_name = m_character.GetAnimName();
		transform.localRotation = Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 1.0f), Vector3.up);

        m_pop_time = 0.0f;
    }

    IEnumerator Start()
    {
        // キャラクターの準備ができるまで待つ
        while (!m_character.IsReady())
        {
            // Yields one frame per check.
            yield return 0;
        }
        m_character.SetFace(Character.Face.Normal);
        m_character.PlayAnim(Character.Anim.Stay, string.Empty);
    }

    void Update()
    {
        if (RestaurantManager.IsPaused)
        {
            return;
        }

        // The countdown runs only while positive, so OnDestroyPop fires once per PopText.
        if (m_pop_time > 0.0f)
        {
            m_pop_time -= RestaurantManager.DeltaTime;
            if (m_pop_time <= 0.0f)
            {
                m_character.DestroyPop();
                if (OnDestroyPop != null)
                {
                    OnDestroyPop(this);
                }
            }
        }

        if (m_lookat == null)
        {
            return;
        }

        Vector3 dir = m_lookat.transform.localPosition - transform.localPosition;
        dir.y = 0.0f;
        // Skips turning when the target lies within about 0.32 units horizontally, keeping
        // LookRotation away from a near-zero vector.
        if (dir.sqrMagnitude > 0.1f)
        {
            transform.localRotation = Quaternion.LookRotation(dir, Vector3.up);
        }        
    }
}
