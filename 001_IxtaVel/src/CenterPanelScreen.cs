/*
 * Merges per-layer requests into one screen state. Show stores a new visible and block-input pair
 * for a layer, replacing any earlier pair, and Hide removes the layer. After either call,
 * UpdateState ORs all layers together, so the renderer shows if any layer is visible and the
 * collider is on if any layer blocks input.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// セーブ・ロードパネルの上にかけるスクリーン。レイヤーごとに、見せるか・入力をふさぐかを持つ。
/// </summary>
public class CenterPanelScreen : MonoBehaviour
{
	public enum LAYER
	{
		LAYOUT,
		DISABLE_INPUT,
	}

	private class State
	{
		public bool visible;
		public bool block_input;
	}

	private Dictionary<LAYER, State> m_layers = new Dictionary<LAYER, State>();

	/// <summary>
	/// 入力をふさいでいるか
	/// </summary>
	public bool IsBlockingInput
	{
		get
		{
			foreach (State s in m_layers.Values) {
				if (s.block_input) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 表示する
	/// </summary>
	/// <param name="layer">レイヤー</param>
	/// <param name="visible">スクリーンを見せるか</param>
	/// <param name="block_input">下への入力をふさぐか</param>
	public void Show(LAYER layer, bool visible, bool block_input)
	{
		State s = new State();
		s.visible = visible;
		s.block_input = block_input;
		m_layers[layer] = s;
		UpdateState();
	}

	public void Hide(LAYER layer)
	{
		m_layers.Remove(layer);
		UpdateState();
	}

	private void UpdateState()
	{
		bool visible = false;
		foreach (State s in m_layers.Values) {
			visible |= s.visible;
		}
		// The object stays active while any layer exists, even one with both flags false, and is
		// deactivated only when the last layer is removed.
		gameObject.SetActive(m_layers.Count > 0);
		if (renderer != null) {
			renderer.enabled = visible;
		}
		if (collider != null) {
			collider.enabled = IsBlockingInput;
		}
	}
}
