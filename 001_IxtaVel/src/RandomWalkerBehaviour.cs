/*
 * Moves a character one cell at a time in a random direction picked by weighted roulette, with
 * directions whose target cell is not passable in the current floor layout left out of the draw.
 * Update runs the current state delegate, Idling or Walking, unless the restaurant is paused. Walk
 * builds a PathTracker from the current position to the chosen neighbour cell and switches to
 * Walking. Walking advances the tracker each frame and calls Walk again once the path ends, so
 * steps chain on their own. SetLayout must be called before Walk, because the passability checks
 * read m_layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RandomWalkerBehaviour : MonoBehaviour
{
    PathTracker m_tracker;

    private StateHandler m_stateHandler;
    private delegate void StateHandler();

    Character m_character;

    // 今いる場所
    Restaurant.FloorLayout m_layout;

    // 進む方向のレート
    readonly int[] m_rates = { 75, 10, 10, 5 };

    // マスのサイズ
    readonly float m_cell_size = 1.0f;

    public void Walk()
    {
        if (!SetRandomPath())
        {
            m_character.PlayAnim(Character.Anim.Stay, string.Empty);
            m_stateHandler = Idling;
            return;
        }

        GoNext();
    }

    // 今いる場所を教える
    public void SetLayout(Restaurant.FloorLayout layout)
    {
        m_layout = layout;
    }

    void Awake()
    {
        m_character = GetComponentInChildren<Character>();
        m_character.SetFace(Character.Face.Normal);
        m_character.PlayAnim(Character.Anim.Stay, string.Empty);
        m_stateHandler = Idling;
    }

    void Update()
    {
        if (RestaurantManager.IsPaused)
        {
            return;
        }
        if (m_stateHandler == null)
        {
            return;
        }
        // The delegate decides per frame whether the walker idles or advances along its path.
        m_stateHandler();
    }

    private void Idling()
    {
        // 何もしない
    }

    private void Walking()
    {
        float delta_time = RestaurantManager.DeltaTime;
        if (!WalkTo(delta_time))
        {
            return;
        }
        // Chains straight into the next step, so walking continues until no direction is passable.
        Walk();
    }

    private bool WalkTo(float delta_time)
    {
        // Distance for this frame is game delta time times the character's walk speed.
        float speed = delta_time * m_character.WalkSpeed;
        m_tracker.Move(speed);
        transform.localPosition = m_tracker.Position;
        transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);
        // True once the tracker reaches the end of its path, which tells Walking to choose the
        // next step.
        return m_tracker.IsEnd;
    }

    // 次の位置に移動する
    private void GoNext()
    {
        // Snaps to the path's start before the walk animation begins.
        transform.localPosition = m_tracker.StartPosition;
        m_character.PlayAnim(Character.Anim.Walk, string.Empty);
        m_stateHandler = Walking;
    }

    // 適当なパスを選ぶ
    private bool SetRandomPath()
    {
        // Works on a copy so zeroing blocked directions never changes the base weights kept for
        // later steps.
        int[] rates = new int[4];
        m_rates.CopyTo(rates, 0);

        System.Action<int, Vector3> MakeZero = (int index, Vector3 dir) =>
        {
            // 四角の中の座標を求める
            int x = 0, y = 0;
            Restaurant.FloorLayout.ToCellPos(out x, out y, transform.localPosition + dir * m_cell_size);
            // 通行可能でなければ選ばれない
            if (!m_layout.IsPassable(x, y))
            {
                rates[index] = 0;
            }
        };

        // それぞれの方向が通行可能かを調べて、不可能ならばそのレートを0にする
        MakeZero(0, transform.forward);
        MakeZero(1, transform.right);
        MakeZero(2, -transform.right);
        MakeZero(3, -transform.forward);

        // Order is forward, right, left, back. For example, with forward blocked the rates are
        // {0,10,10,5}, total 25: rolls 0–9 pick right, 10–19 left and 20–24 back.
        int index = GetRandomIndex(rates);
        Vector3[] positions = null;
        switch (index)
        {
            case 0:
                // 前
                positions = new Vector3[] {
                    transform.localPosition,
                    transform.localPosition + transform.forward * m_cell_size,
                };
                break;
            case 1:
                // 右
                positions = new Vector3[] {
                    transform.localPosition,
                    transform.localPosition + transform.right * m_cell_size,
                };
                break;
            case 2:
                // 左
                positions = new Vector3[] {
                    transform.localPosition,
                    transform.localPosition - transform.right * m_cell_size,
                };
                break;
            case 3:
                // 後ろ
                positions = new Vector3[] {
                    transform.localPosition,
                    transform.localPosition - transform.forward * m_cell_size,
                };
                break;
            // Reached when every direction is blocked and GetRandomIndex returns -1; Walk then
            // idles.
            default:
                return false;
        }
        m_tracker = new PathTracker(positions, m_character.transform.forward);
        return true;
    }

    // ルーレットを回す
    private static int GetRandomIndex(int[] rates)
    {
        int length = 0;
        for (int i = 0, n = rates.Length; i < n; i++)
        {
            length += rates[i];
        }
        // The integer Range excludes its upper bound, so the roll lies in 0..length-1; with all
        // rates zero nothing satisfies random < length and -1 is returned.
        int random = UnityEngine.Random.Range(0, length);
        length = 0;
        for (int i = 0, n = rates.Length; i < n; i++)
        {
            length += rates[i];
            if (random < length)
            {
                return i;
            }
        }
        return -1;
    }

}
