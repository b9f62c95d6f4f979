/*
 * Holds scene objects the scenario system shares, found by name when Init runs and cleared by
 * Term; LipSync reaches the resource manager through ResManager.
 */
using UnityEngine;

public class ScenarioBackstage {
	private SkinshipCore m_core;
	private ResourceManager m_resManager;
	private GameObject m_quitButton;

	//****************************************
	// 初期化
	//****************************************

	public ScenarioBackstage() {
	}

	//****************************************
	// getter/setter
	//****************************************
	public ResourceManager ResManager {
		get { return m_resManager; }
	}

	public GameObject QuitButton {
		get { return m_quitButton; }
	}

	//****************************************
	// public method
	//****************************************
	public void Init () {
		// Both lookups need the named objects to exist in the scene when Init runs.
		m_resManager = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		m_quitButton = GameObject.Find("QuitButton");
	}

	public void Term() {
		m_resManager = null;
		m_quitButton = null;
	}

	public void PushState() {
	}

	public void PopState() {
	}

	public void Update() {
	}
}
