/*
 * Holds one Live2D model with its eye, mouth and conf config files and three textures. RequestLoad
 * queues every asset through the shared ResourceManager and starts the LoadModel coroutine on the
 * controller, which waits for all handles, builds the conf, creates the model from the moc bytes
 * and binds the textures. A state machine tracks the slot: Invalid, then Loading, then Ready or
 * back to Invalid, then Use and Unuse as callers borrow and release the model, with Unuse able to
 * go back to Ready. Term stops the coroutine, unloads every handle and returns to Invalid.
 */
using System.Collections;
using UnityEngine;

public class L2dModelResource
{
	private enum State
	{
		Invalid,
		Loading,
		Ready,
		Use,
		Unuse,
	}
	/*************************************************************
	 * Members
	 *************************************************************/
	private State m_state = State.Invalid;
	private int m_charaId = 0;
	private int m_fashionId = 0;
	private L2dModelController m_modelController = null;
	private live2d.Live2DModelUnity m_model;
	private L2dModelConf m_modelConf = null;
	/// <summary>
	/// -1 means no handle is held; a handle of 0 from Load is treated as a failed request.
	/// </summary>
	private int m_handleMoc = -1;
	private int[] m_handleTexs = new int[3];
	private int m_handleEyeExp = -1;
	private int m_handleMouthExp = -1;
	private int m_handleConf = -1;
	private Coroutine m_loadCoroutine = null;

	public L2dModelResource(L2dModelController modelController)
	{
		m_modelController = modelController;
		for(int i = 0; i < m_handleTexs.Length; i ++)
			m_handleTexs[i] = -1;
	}

	public int CharaId
	{
		get { return m_charaId; }
	}
	public int FashionId
	{
		get { return m_fashionId; }
	}
	public L2dModelConf ModelConf
	{
		get { return m_modelConf; }
	}

	public bool RequestLoad(int charaId, int fashionId, L2dModelResInfo.Entry resInfo)
	{
		m_charaId = charaId;
		m_fashionId = fashionId;

		string modelName = L2dDefinition.Constants.GetModelName(m_charaId);
		string dataRootPath = "Live2d/Models/" + modelName + '/';

		if(m_model != null) {
			m_model = null;
		}

		string fileBasePath = dataRootPath + "config/" + modelName;

		ResourceManager resouceManager = ScenarioCore.GetInstance().Backstage.ResManager;
		if(m_handleEyeExp != -1) {
			resouceManager.Unload(m_handleEyeExp);
		}
		m_handleEyeExp = resouceManager.Load(fileBasePath + "eye.json", true);
		// On a failed request the method returns false without touching m_state and keeps the
		// handles already loaded; L2dModelResources then releases them with Term.
		if(m_handleEyeExp == 0) {
			return false;
		}
		if(m_handleMouthExp != -1) {
			resouceManager.Unload(m_handleMouthExp);
		}
		m_handleMouthExp = resouceManager.Load(fileBasePath + "mouth.json", true);
		if(m_handleMouthExp == 0) {
			return false;
		}
		if(m_handleConf != -1) {
			resouceManager.Unload(m_handleConf);
		}
		m_handleConf = resouceManager.Load(fileBasePath + "conf", true);
		if(m_handleConf == 0) {
			return false;
		}

		string mocFilePath = dataRootPath + "model/" + resInfo.modelName + ".moc";
		DebugUtil.Log ("L2D RequestLoad mocFilePath = " + mocFilePath);
		if(m_handleMoc != -1) {
			resouceManager.Unload(m_handleMoc);
		}
		m_handleMoc = resouceManager.Load(mocFilePath, true);
		
		DebugUtil.Log ("L2D RequestLoad handleMoc = " + m_handleMoc);
		if(m_handleMoc == 0) {
			return false;
		}

		// Texture names come from the passed entry, in the order that becomes model texture slots
		// 0 to 2.
		for(int iTex = 0; iTex < 3; iTex ++) {
			string texFilePath = dataRootPath + "texture/" + resInfo.texFiles[iTex];
			if(m_handleTexs[iTex] != -1) {
				resouceManager.Unload(m_handleTexs[iTex]);
			}
			m_handleTexs[iTex] = resouceManager.Load(texFilePath, true);
			if(m_handleTexs[iTex] == 0) {
				return false;
			}
		}

		m_state = State.Loading;
		m_loadCoroutine = m_modelController.StartCoroutine(LoadModel());
		return true;
	}

	private IEnumerator LoadModel()
	{
		ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
		
		// Yields one frame at a time until each handle in turn reports done, so the model is built
		// only once all seven assets are loaded.
		while(!resManager.IsDone(m_handleMoc))
			yield return 0;
		while(!resManager.IsDone(m_handleEyeExp))
			yield return 0;
		while(!resManager.IsDone(m_handleMouthExp))
			yield return 0;
		while(!resManager.IsDone(m_handleConf))
			yield return 0;
		for(int i = 0; i < 3; i ++) {
			while(!resManager.IsDone(m_handleTexs[i]))
				yield return 0;
		}
		
		string modelName = L2dDefinition.Constants.GetModelName(CharaId);
		string dataRootPath = "Live2d/Models/" + modelName + '/';

		string fileBasePath = dataRootPath + "config/" + L2dDefinition.Constants.GetModelName(CharaId);
		// Assets are fetched again by path, and the entry is looked up afresh from the
		// controller's ModelResInfo, so that table must still hold this chara and fashion pair.
		TextAsset confAsset = (TextAsset)resManager.GetObject(fileBasePath + "conf");
		m_modelConf = new L2dModelConf();
		m_modelConf.Load(confAsset);
		
		L2dModelResInfo.Entry resInfo = m_modelController.ModelResInfo.GetEntry(CharaId, FashionId);
		
		string mocFilePath = dataRootPath + "model/" + resInfo.modelName + ".moc";
		TextAsset mocFile = (TextAsset)resManager.GetObject(mocFilePath);
		
		Texture2D[] textures = new Texture2D[3];
		for(int iTex = 0; iTex < textures.Length; iTex ++) {
			string texFile = dataRootPath + "texture/" + resInfo.texFiles[iTex];
			textures[iTex] = (Texture2D)resManager.GetObject(texFile);
		}
		
		try {
			DebugUtil.Log ("before loadModel mocFilePath = " + mocFilePath);
			DebugUtil.Log ("mocFile.name = " + mocFile.name);
			DebugUtil.Log ("mocFile.bytes = " + mocFile.bytes);
			// Any exception from the Live2D load or the setup below leaves the slot Invalid rather
			// than ending the coroutine with an error.
			m_model = live2d.Live2DModelUnity.loadModel(mocFile.bytes);

			DebugUtil.Log ("before afterModel mocFilePath = " + mocFilePath);

			if(m_model != null) {
				int layerIdx = LayerMask.NameToLayer("Live2d");
				m_model.setRenderMode(1);
				m_model.setLayer(layerIdx);
				for (int i = 0; i < textures.Length; i++) {
					m_model.setTexture (i, textures [i]);
				}
				// Only this path reaches Ready; callers poll IsReady or IsInvalid to learn the
				// outcome.
				m_state = State.Ready;
			}
			else {
				DebugUtil.LogError("Load Model Failed");
				m_state = State.Invalid;
			}
		}
		catch (System.Exception ex) {
			DebugUtil.LogError("Load Model Failed : exception = " + ex);
			DebugUtil.LogError("stack trace = " + ex.StackTrace);
			m_state = State.Invalid;
		}
	}

	public void Term()
	{
		// Stops a load still in progress so it cannot set m_state or m_model after the reset
		// below.
		if(m_loadCoroutine != null) {
			m_modelController.StopCoroutine(m_loadCoroutine);
			m_loadCoroutine = null;
		}
		m_model = null;
		if(m_modelConf != null) {
			m_modelConf.Term();
			m_modelConf = null;
		}
		ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
		if(m_handleEyeExp != -1) {
			resManager.Unload(m_handleEyeExp);
		}
		m_handleEyeExp = -1;
		if(m_handleMouthExp != -1) {
			resManager.Unload(m_handleMouthExp);
		}
		m_handleMouthExp = -1;
		if(m_handleConf != -1) {
			resManager.Unload(m_handleConf);
		}
		m_handleConf = -1;
		if(m_handleMoc != -1) {
			resManager.Unload(m_handleMoc);
		}
		m_handleMoc = -1;
		for(int iTex = 0; iTex < m_handleTexs.Length; iTex ++) {
			if(m_handleTexs[iTex] != -1) {
				resManager.Unload(m_handleTexs[iTex]);
				m_handleTexs[iTex] = -1;
			}
		}
		m_charaId = 0;
		m_fashionId = 0;
		m_state = State.Invalid;
	}

	public void Update()
	{
	}

	public live2d.Live2DModelUnity Model
	{
		get { return m_model; }
	}

	public bool IsInvalid()
	{
		return m_state == State.Invalid;
	}
	public bool IsLoading()
	{
		return m_state == State.Loading;
	}
	public bool IsReady()
	{
		return m_state == State.Ready;
	}
	public bool IsUse()
	{
		return m_state == State.Use;
	}
	public bool IsUnuse()
	{
		return m_state == State.Unuse;
	}
	/// <summary>
	/// Borrowing is allowed from Ready or Unuse; from Invalid or Loading it logs an error and
	/// returns false.
	/// </summary>
	public bool Use()
	{
		if(m_state == State.Ready || m_state == State.Unuse) {
			m_state = State.Use;
			return true;
		}
		DebugUtil.LogError("Invalid Use Request: because resource is " + m_state);
		return false;
	}
	/// <summary>
	/// A repeated Unuse is only logged as information; any state other than Use or Unuse is an
	/// error.
	/// </summary>
	public bool Unuse()
	{
		if(m_state == State.Use) {
			m_state = State.Unuse;
			return true;
		}
		if(m_state == State.Unuse) {
			DebugUtil.Log("Skip Unuse Request: because resource is Already unuse state.");
		} else {
			DebugUtil.LogError("Invalid Unuse Request: because resource is " + m_state);
		}
		return false;
	}
	public bool UnuseToReady()
	{
		if(m_state == State.Unuse) {
			m_state = State.Ready;
			return true;
		}
		DebugUtil.LogError("Invalid Reuse Request: because resource is " + m_state);
		return false;
	}
}
