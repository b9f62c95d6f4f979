/// <summary>
/// Manages a pool of two L2dModelResource slots for one controller; Init must run first, as it
/// creates the slots. Load picks a free slot and asks it to load a chara and fashion pair,
/// reporting whether no slot was free or the request failed; GetResource finds a slot by its ids.
/// </summary>
public class L2dModelResources
{
	public enum LoadResult
	{
		Succeed,
		Err_Reject,
		Err_NoRes,
	}
	/************************************************************
	 * Members & Constants
	 ************************************************************/
	private const int MAX_RESOURCES = 2;
	private L2dModelController m_modelController = null;
	private	L2dModelResource[] m_resources = new L2dModelResource[MAX_RESOURCES];

	/************************************************************
	 * Public Interfaces
	 ************************************************************/
	public void Init(L2dModelController modelController)
	{
		m_modelController = modelController;
		for(int i = 0; i < MAX_RESOURCES; i ++) {
			m_resources[i] = new L2dModelResource(m_modelController);
		}
	}

	public void Term()
	{
		for(int i = 0; i < MAX_RESOURCES; i ++) {
			m_resources[i].Term();
			m_resources[i] = null;
		}
	}

	public void Update()
	{
		for(int i = 0; i < MAX_RESOURCES; i ++) {
			m_resources[i].Update();
		}
	}

	public LoadResult Load(int charaId, int fashionId, L2dModelResInfo.Entry resInfo)
	{
		/* 空きを探す */
		int resNo = -1;
		for(int i = 0; i < MAX_RESOURCES; i ++) {
			if(m_resources[i].IsInvalid()) {
				resNo = i;
				break;
			}
		}
		// With no Invalid slot, the first Unuse slot is reused, replacing its released model; when
		// both slots are Loading, Ready or Use, the request is rejected.
		if(resNo == -1) {
			for(int i = 0; i < MAX_RESOURCES; i ++) {
				if(m_resources[i].IsLoading())
					continue;
				if(m_resources[i].IsReady())
					continue;
				if(m_resources[i].IsUse())
					continue;
				resNo = i;
				break;
			}
		}
		if(resNo == -1)
			return LoadResult.Err_Reject;

		/* 空きが見つかれば値を初期化し、リクエストを投げる */
		if(!m_resources[resNo].RequestLoad(charaId, fashionId, resInfo)) {
			DebugUtil.Log(string.Format("RequestLoad is Failed: {0},0x{1:x8}", charaId, fashionId));
			m_resources[resNo].Term(); // 失敗したら、解放しちゃう
			/* リクエストが失敗する = モデルが存在しない、ということになる */
			return LoadResult.Err_NoRes;
		}
		return LoadResult.Succeed;
	}

	public L2dModelResource GetResource(int charaId, int fashionId)
	{
		for(int i = 0; i < MAX_RESOURCES; i ++) {
			// Matches on ids alone, whatever the slot's state.
			if(charaId == m_resources[i].CharaId && fashionId == m_resources[i].FashionId)
				return m_resources[i];
		}
		return null;
	}
}
