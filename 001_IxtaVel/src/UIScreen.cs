/*
 * Keeps the set of layers that asked for the screen cover and enables the renderer while that set
 * is not empty. One layer's Hide therefore does not uncover the screen while another layer is
 * still showing it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面をふさぐ半透明のバナー。レイヤーごとに表示を頼まれ、どれか一つでも表示中なら見える。
/// </summary>
public class UIScreen : MonoBehaviour
{
	public enum LAYER
	{
		MENU,
		DIALOG,
		SYSTEM,
	}

	private HashSet<LAYER> m_layers = new HashSet<LAYER>();

	/// <summary>
	/// 表示中か
	/// </summary>
	public bool IsVisible
	{
		get { return m_layers.Count > 0; }
	}

	public void Show(LAYER layer)
	{
		// A set, so showing the same layer twice needs only one Hide to clear it.
		m_layers.Add(layer);
		UpdateVisible();
	}

	public void Hide(LAYER layer)
	{
		m_layers.Remove(layer);
		UpdateVisible();
	}

	private void UpdateVisible()
	{
		// Without a renderer only the layer set changes, and IsVisible still reports it.
		if (renderer != null) {
			renderer.enabled = m_layers.Count > 0;
		}
	}
}
