/*
 * Creates the restaurant's staff characters (heroine/chef, butler, optional idol assistant,
 * visiting friend chef) under the "Characters" object and keeps references to them. Each character
 * is given behaviour components whose events call back into the private handlers here. Those
 * handlers pick destinations from the FloorLayout and hand the resulting paths back to the
 * behaviours. Before searching a path, the handlers call UnlinkSpecifyPos on the cells the other
 * characters stand on and call LinkSpecifyPos on them once the search is done. Set up the heroine
 * before the butler, because the butler's behaviour receives the heroine reference when it is
 * created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MapSystem;

namespace Restaurant
{
// キャラクターの管理をするクラス.
public class CharacterManager
{
    
    //-------------------------------------------------
    // メンバ変数.
    //-------------------------------------------------
    // グリッドの大きさ.
    const float MapGridSize = 1.0f;

    // グリッドの長さの二乗.
    const float SqrMapGridSize = 1.0f;

    // ヒロインの座標の近くににいる時以外はバトラーの会話が再生されるのを防止する距離の二乗.
    const float ButlerMessageCancelRange = 3.0f;

    // バトラーメッセージを出すまで居なければならない時間.
    const uint WelcomeMessageWait = 10;

    // ヒロインのオブジェクト.
    private GameObject m_heroine_obj = null;

    // バトラーのオブジェクト.
    private GameObject m_butler_obj = null;

    // アイドルアシスタントのオブジェクト.
    private GameObject m_idol_assistant_obj = null;

    //フレンド料理長のオブジェクト.
    private GameObject m_friend_chef_obj = null;

    // 床のマスター.
    FloorMaster floorMaster;

    // テーブルのマスター.
    private FloorLayout m_layout = null;

    // UIのコントローラ.
    private UIController m_uiController = null;

    // キャラの親.
    private GameObject m_chara_root = null;

    // バトラーの会話クラス.
    private ButlerSpeak m_butlerspeak = null;
    private ButlerSpeak m_idolassistantspeak = null;

    // 床に出た最後のお出迎えの会話時間.
    private uint m_last_welcome_message_time = 0;
    /// <summary>
    /// Heroine transform saved by HeroineChangeBefore and restored by HeroineChangeAfter. Call the
    /// two in that order, or the rebuilt heroine gets whatever values were last stored.
    /// </summary>
    private Vector3 m_localPos;
    private Quaternion m_localRot;

    //-------------------------------------------------
    // プロパティ.
    //-------------------------------------------------
    public GameObject HeroineGO
    {
        get { return m_heroine_obj; }
    }
    public GameObject ButlerGO
    {
        get { return m_butler_obj; }
    }
    public GameObject IdolAssistantGO
    {
        get { return m_idol_assistant_obj; }
    }
    public GameObject FriendChefGO
    {
        get { return m_friend_chef_obj; }
    }

    //-------------------------------------------------
    // メソッド.
    //-------------------------------------------------
    // コンストラクタ.
    public CharacterManager(FloorMaster floorMaster, FloorLayout layout, UIController uiController)
    {
        this.floorMaster = floorMaster;
        m_layout = layout;
        m_uiController = uiController;
        // GameObject.Find returns null when no object has this name. Every Set and Create method
        // below then fails when it reads m_chara_root.transform.
        m_chara_root = GameObject.Find("Characters");
    }

    // キャラクターの全てのオブジェクト参照を消す.
    public void ClearAllCharacter()
    {
        // Only the references are dropped; the scene objects are not destroyed here. Because each
        // Set method checks its field for null, the next call builds a fresh character.
        m_butlerspeak = null;
        m_idolassistantspeak = null;

        m_heroine_obj = null;
        m_butler_obj = null;
        m_idol_assistant_obj = null;
        m_friend_chef_obj = null;
    }

    // ヒロインのインスタンスを生成して自分たちの子に登録する.
    public void HeroineSet()
    {
        // プレハブからシェフを出す
        if (m_heroine_obj == null)
        {
            Character charaScript = Character.CreateHeroine();
            m_heroine_obj = charaScript.gameObject;
            m_heroine_obj.transform.parent = m_chara_root.transform;
            m_heroine_obj.transform.localPosition = m_layout.GetFirstChefPos();

            // ヒロインのランダムウォークの振る舞いを設定する.
            var behaviour = m_heroine_obj.AddComponent<ChefRandomWalkBehaviour>();
            // Each time the heroine finishes a walk, MoveChef picks her next destination, which
            // keeps her moving between cookers.
            behaviour.OnMoveEnd += MoveChef;
        }
    }

    // ヒロインのメッシュを変更する前に呼び出す.
    public void HeroineChangeBefore()
    {
        // Throws if no heroine exists. The position and rotation are copied first so that the
        // replacement heroine appears in the same spot.
        m_localPos = m_heroine_obj.transform.localPosition;
        m_localRot = m_heroine_obj.transform.localRotation;
        GameObject.Destroy(m_heroine_obj);
        m_heroine_obj = null;
    }

    // ヒロインのメッシュを変更した後に呼び出す.
    public Character HeroineChangeAfter()
    {
        Character charaScript = Character.CreateHeroine();
        m_heroine_obj = charaScript.gameObject;
        m_heroine_obj.transform.parent = m_chara_root.transform;
        m_heroine_obj.transform.localPosition = m_localPos;
        m_heroine_obj.transform.localRotation = m_localRot;

        // ヒロインのランダムウォークの振る舞いを設定する.
        var behaviour = m_heroine_obj.AddComponent<ChefRandomWalkBehaviour>();
        behaviour.OnMoveEnd += MoveChef;
        return charaScript;
    }

    // バトラーのインスタンスを生成して自分たちの子に登録する.
    public void ButlerSet()
    {
        // プレハブからバトラーを出す
        if (m_butler_obj == null)
        {
            Character charaScript = Character.CreateButler();
            m_butler_obj = charaScript.gameObject;
            m_butler_obj.transform.parent = m_chara_root.transform;
            // A null argument asks the layout for the butler's own starting spot. The assistant
            // below passes the butler's position instead.
            m_butler_obj.transform.localPosition = m_layout.GetFirstButlerPos(null);

            // バトラーの振る舞いを設定する.
            var butlerBehaviour = m_butler_obj.AddComponent<ButlerBehaviour>();
            butlerBehaviour.OnReady  += StartButler;
            butlerBehaviour.OnStay   += StayButler;
            butlerBehaviour.OnStayEnd += MoveButler;
            butlerBehaviour.OnApproach += ApproachButler;
            butlerBehaviour.OnCollide += CollideButler;
            butlerBehaviour.OnSilent += SpeakButler;
            // Passes the heroine reference as it is now, so HeroineSet or VisitorSet should run
            // before this method.
            butlerBehaviour.SetHeroineObj(m_heroine_obj);

			if (!RestaurantManager.Instance.IsTutorial)
            {
			    // No speech object is created during the tutorial, so every handler that checks
			    // m_butlerspeak for null stays silent then.
			    m_butlerspeak = new ButlerSpeak( charaScript );
            }

            // 最初のチュートリアル時はカメラの位置を調整したくない.
            if (RestaurantManager.Instance.IsTutorial)
            {
				floorMaster.SetCameraPos(FloorLayout.ToWorldPos(2, 2));
            }
            else
            {
                floorMaster.SetCameraPos( m_butler_obj.transform.localPosition );
            }

            // アイドルアシスタント.
            if (m_idol_assistant_obj == null)
            {
                // A save value of 0 or less means no assistant. Ending digit 9 picks the
                // collaboration character and any other value picks an idol. For example, 19 gives
                // CreateCollaborate and 12 gives CreateIdol.
                if (floorMaster.LocalSaveData.m_idolShopAssistant > 0)
                {
                    if (floorMaster.LocalSaveData.m_idolShopAssistant % 10 == 9)
                    {
                        Character charaIdolAssistantScript = Character.CreateCollaborate(floorMaster.LocalSaveData.m_idolShopAssistant);
                        m_idol_assistant_obj = charaIdolAssistantScript.gameObject;
                        m_idol_assistant_obj.transform.parent = m_chara_root.transform;
                        m_idol_assistant_obj.transform.localPosition = m_layout.GetFirstButlerPos(m_butler_obj.transform.localPosition);

                        // Uses the same handlers as the butler; the handlers tell the two apart
                        // through butler.IsIdol.
                        var otherButlerBehaviour = m_idol_assistant_obj.AddComponent<ButlerBehaviour>();
                        otherButlerBehaviour.OnReady += StartButler;
                        otherButlerBehaviour.OnStay += StayButler;
                        otherButlerBehaviour.OnStayEnd += MoveButler;
                        otherButlerBehaviour.OnApproach += ApproachButler;
                        otherButlerBehaviour.OnCollide += CollideButler;
                        otherButlerBehaviour.OnSilent += SpeakButler;
                        otherButlerBehaviour.SetHeroineObj(m_heroine_obj);

                        m_idolassistantspeak = new ButlerSpeak(charaIdolAssistantScript);

                        // Links both behaviours to each other so that each can report bumping into
                        // the other through OnCollide2.
                        butlerBehaviour.SetOtherButlerObj(m_idol_assistant_obj);
                        butlerBehaviour.OnCollide2 += CollideButler2;
                        otherButlerBehaviour.SetOtherButlerObj(m_butler_obj);
                        otherButlerBehaviour.OnCollide2 += CollideButler2;
                    }
                    else
                    {
                        Character charaIdolAssistantScript = Character.CreateIdol(floorMaster.LocalSaveData.m_idolShopAssistant);
                        m_idol_assistant_obj = charaIdolAssistantScript.gameObject;
                        m_idol_assistant_obj.transform.parent = m_chara_root.transform;
                        m_idol_assistant_obj.transform.localPosition = m_layout.GetFirstButlerPos(m_butler_obj.transform.localPosition);

                        var idolassistantButlerBehaviour = m_idol_assistant_obj.AddComponent<ButlerBehaviour>();
                        idolassistantButlerBehaviour.OnReady += StartButler;
                        idolassistantButlerBehaviour.OnStay += StayButler;
                        idolassistantButlerBehaviour.OnStayEnd += MoveButler;
                        idolassistantButlerBehaviour.OnApproach += ApproachButler;
                        idolassistantButlerBehaviour.OnCollide += CollideButler;
                        idolassistantButlerBehaviour.OnSilent += SpeakButler;
                        idolassistantButlerBehaviour.SetHeroineObj(m_heroine_obj);

                        m_idolassistantspeak = new ButlerSpeak(charaIdolAssistantScript);

                        butlerBehaviour.SetOtherButlerObj(m_idol_assistant_obj);
                        butlerBehaviour.OnCollide2 += CollideButler2;
                        idolassistantButlerBehaviour.SetOtherButlerObj(m_butler_obj);
                        idolassistantButlerBehaviour.OnCollide2 += CollideButler2;
                    }
                }
            }
        }
    }

    public void FriendChefSet()
    {
        if (m_friend_chef_obj == null)
        {
            // Builds the chef of the shop being visited, using RestaurantManager's
            // VisitingShopPlayerId.
            var character = Character.CreatePlayerChefCharacter(RestaurantManager.Instance.VisitingShopPlayerId);
            m_friend_chef_obj = character.gameObject;
            m_friend_chef_obj.transform.parent = m_chara_root.transform;
            m_friend_chef_obj.transform.localPosition = m_layout.GetFirstOtherChefPos();

            // Gets no walk handlers, unlike the heroine and butler; the camera is centred on this
            // character instead.
            m_friend_chef_obj.AddComponent<ScareclowBehaviour>();
            floorMaster.SetCameraPos( m_friend_chef_obj.transform.localPosition );
        }
    }

    /// <summary>
    /// ビジター注文をしに来た客を店内に登録する
    /// </summary>
    /// <param name="visitor"></param>
    public void VisitorSet(GameObject visitor)
    {
        // Refuses a second heroine-slot occupant and logs the error. On success the visitor takes
        // the heroine's place in every handler that reads m_heroine_obj.
        if (m_heroine_obj != null)
        {
            DebugUtil.LogError("visitor customer already exists.");
            return;
        }
        m_heroine_obj = visitor;
    }

    static int[] RandomIntArray(int max)
    {
        // Returns 0 to max-1 in the order GetShuffled gives, for example [2,0,3,1] for max 4.
        // Callers use it to try cookers and directions in varied order.
        return Enumerable.Range(0, max).GetShuffled().ToArray();
    }

    // chefをランダムに移動させる.
    private void MoveChef(ChefRandomWalkBehaviour chef)
    {
        var cookers = m_layout.GetAvailableCookers();
        if (cookers.Length <= 0)
        {
            // Destroys only the ChefRandomWalkBehaviour component, not the heroine object. She
            // then switches to layout-driven random walking, reusing an existing
            // RandomWalkerBehaviour if one is present.
            GameObject.Destroy(chef);
            var randomWalker = m_heroine_obj.GetComponent<RandomWalkerBehaviour>();
            if (randomWalker == null)
            {
                randomWalker = m_heroine_obj.AddComponent<RandomWalkerBehaviour>();
            }
            randomWalker.SetLayout(m_layout);
            randomWalker.Walk();
            return;
        }

        var cookerIndices = RandomIntArray(cookers.Length);
        var dirs = RandomIntArray(4);

        var currentPos = chef.transform.localPosition;
        // The cell directly in front of the chef, used below to skip cookers one step ahead of
        // her.
        var targetPos = currentPos + chef.transform.forward * MapGridSize;
        int cx = -1, cz = -1;
        if (m_butler_obj != null)
        {
            FloorLayout.ToCellPos(out cx, out cz, m_butler_obj.transform.localPosition);
            int bx, bz;
            FloorLayout.ToCellPos(out bx, out bz, currentPos);
            // If the butler stands on the chef's own cell, cx is set to -1 so that cell is neither
            // unlinked nor relinked. Any new return path must relink cx,cz when cx is 0 or more.
            if (cx == bx && cz == bz)
            {
                cx = -1;
            }
            else
            {
                m_layout.UnlinkSpecifyPos(cx, cz);
            }
        }

        for (int i = 0; i < cookerIndices.Length; ++i)
        {
            Vector3 cookerFront = cookers[cookerIndices[i]].Pos;
            // 移動先の料理場の手前に別キャラクターが居て、そこを通過するような経路について考える必要はない.
            if (Vector3.Distance(targetPos, cookerFront) < MapGridSize)
            {
                continue;
            }

            for (int j = 0; j < 4; ++j)
            {
                if (!cookers[cookerIndices[i]].IsAvailableDir(dirs[j]))
                {
                    continue;
                }
                // The standing spot is one cell from the cooker in the chosen direction. For
                // example, if the cooker is at (3,0,5) and GetDir gives (1,0,0), she stands at
                // (4,0,5) and faces (-1,0,0), toward the cooker.
                Vector3 cookingPos = cookerFront;
                Vector3 dir = FloorLayout.GetDir(dirs[j]);
                cookingPos += dir * MapGridSize;
                var walkPath = m_layout.FindPath(currentPos, cookingPos, false);

                if (walkPath != null)
                {
                    chef.WalkPath(walkPath, -dir);

                    if (cx >= 0)
                    {
                        m_layout.LinkSpecifyPos(cx, cz);
                    }
                    return;
                }
            }
        }

        // No cooker and direction gave a path, so the chef waits and the next OnMoveEnd tries
        // again.
        chef.Wait();

        if (cx >= 0)
        {
            m_layout.LinkSpecifyPos(cx, cz);
        }
    }

    // バトラーが話し始めたときに呼び出す.
    private void StartButler(ButlerBehaviour butler)
    {
        // The butler turns to the heroine only when StartSpeak reports that speech began. In the
        // tutorial m_butlerspeak is null, so this never happens.
        if (m_butlerspeak != null && m_butlerspeak.StartSpeak() == true)
        {
            butler.LookAt(m_heroine_obj);
        }

        // チュートリアル時、そのフラグが立っていたらクエストボタンをハイライト表示しておく.
        if (RestaurantManager.Instance.IsTutorial1)
        {
            // Runs on every OnReady from either butler while the IsTutorial1 flag holds.
            m_uiController.ShowQuestPopDialog(1, null, null);
        }
    }

    // バトラーが止まったときに呼び出す.
    private void StayButler(ButlerBehaviour butler)
    {
        if (butler.IsIdol)
        {
            return;
        }

        // バトラーの前にお客がいる場合にはポーズをとるようにする.
        Vector3 myfront = butler.transform.localPosition + butler.transform.forward * MapGridSize;
        // A squared distance below 1 means less than one cell. For example, front (2,0,3) and a
        // sitting customer at (2,0,3.5) give 0.25, so the butler poses.
        if (floorMaster.Customers.Any(customer =>
                customer.IsSitting && (myfront - customer.transform.localPosition).sqrMagnitude < 1f
            ) ||
            floorMaster.ReservedSeats.Values.Any(seat =>
                (myfront - seat.Position).sqrMagnitude < 1f
            ))
        {
            butler.Pose();
        }
    }

    // バトラーを移動させるときに呼び出す.
    private void MoveButler(ButlerBehaviour butler)
    {
        Vector3 currentPos = butler.transform.localPosition;
        Vector3 myfront = currentPos + butler.transform.forward * MapGridSize;

        // Drops the seat the butler is already facing, so each move goes to a different table.
        var availableSeats = m_layout.GetAvailableSeats()
            .Where(seat => (myfront - seat.Position).sqrMagnitude >= MapGridSize)
            .GetShuffled();

        // With no other seat the butler stays in place, and no cells have been unlinked yet at
        // this point.
        if (!availableSeats.Any())
        {
            butler.Stay();
            return;
        }


        var dirs = RandomIntArray(4);
        int hx, hz;
        FloorLayout.ToCellPos(out hx, out hz, m_heroine_obj.transform.localPosition);
        int cx, cz;
        FloorLayout.ToCellPos(out cx, out cz, currentPos);
        int ax = 0, az = 0;
        bool unlinkedHeroinePos = false;
        bool unlinkedAssistantPos = false;
        // The heroine's and the other butler's cells are unlinked for the search unless the butler
        // stands on them. The flags record which cells need relinking once the search ends.
        if (hx != cx || hz != cz)
        {
            m_layout.UnlinkSpecifyPos(hx, hz);
            unlinkedHeroinePos = true;
        }
        if (butler.OtherButlerObj != null)
        {
            FloorLayout.ToCellPos(out ax, out az, butler.OtherButlerObj.transform.localPosition);
            if(ax != cx || az != cz)
            {
                m_layout.UnlinkSpecifyPos(ax, az);
                unlinkedAssistantPos = true;
            }
        }
        bool foundPath = false;
        foreach (var seat in availableSeats)
        {
            for (int j = 0; j < 4; ++j)
            {
                if (!seat.IsAvailableDir(dirs[j]))
                {
                    continue;
                }
                Vector3 dir = FloorLayout.GetDir(dirs[j]);
                Vector3 cookingPos = seat.Position + dir * MapGridSize;
                // Skips standing spots closer than one cell, so the butler never "moves" to where
                // it already is.
                if ((currentPos - cookingPos).sqrMagnitude < MapGridSize)
                {
                    continue;
                }
                var walkPath = m_layout.FindPath(currentPos, cookingPos, false);

                if (walkPath != null)
                {
                    // Facing -dir turns the butler toward the seat on arrival. The direction order
                    // comes from dirs and is the same for every seat.
                    butler.WalkPath(walkPath, -dir);
                    foundPath = true;
                    break;
                }
            }
            if (foundPath)
            {
                break;
            }
        }
        if (!foundPath)
        {
            butler.Stay();
        }

        // Runs on every outcome, path found or not, so the layout returns to its previous link
        // state.
        if (unlinkedHeroinePos)
        {
            m_layout.LinkSpecifyPos(hx, hz);
        }
        if (unlinkedAssistantPos)
        {
            m_layout.LinkSpecifyPos(ax, az);
        }
    }

    // ヒロインにバトラーが近づいたときに呼び出す.
    private void ApproachButler(ButlerBehaviour butler)
    {
        // Only the idol assistant reacts to getting near the heroine; the main butler does nothing
        // here.
        if (butler.IsIdol)
        {
            if (m_idolassistantspeak != null)
            {
                m_idolassistantspeak.PassSpeak();
            }
        }
    }

    /// <summary>
    /// The four unit steps on the floor plane: +Z, +X, -Z, -X.
    /// </summary>
    static readonly Vector3[] zxAxialDirections = new Vector3[]
    {
        new Vector3( 0f, 0f, 1f),
        new Vector3( 1f, 0f, 0f),
        new Vector3( 0f, 0f,-1f),
        new Vector3(-1f, 0f, 0f),
    };

    /// <summary>
    /// Keeps the axes less than 90 degrees from the vector, most aligned first. For example,
    /// (1,0,0.3) gives [+X, +Z]. A vector lying exactly on an axis yields only that axis, since
    /// perpendicular axes have a dot product of 0.
    /// </summary>
    static IEnumerable<Vector3> GetZXAxialForwardDirections(Vector3 vector)
    {
        vector.Normalize();
        var directions = zxAxialDirections.Where(v => Vector3.Dot(v, vector) > 0f).ToList();
        directions.Sort((v0, v1) => Vector3.Dot(v0, vector) >= Vector3.Dot(v1, vector) ? -1 : 1);
        return directions;
    }

    // ヒロインにぶつかったときに呼び出す.
    private void CollideButler(ButlerBehaviour butler, Vector3 colliderPosition)
    {
        // Direction pointing away from the collider, flattened onto the floor.
        var dir = butler.transform.localPosition - colliderPosition;
        dir.y = 0;
        // When the two positions almost coincide (closer than 0.01), there is no away direction,
        // so the four axes are tried in shuffled order.
        if (dir.sqrMagnitude < 0.0001f)
        {
            foreach (var itrDirection in zxAxialDirections.GetShuffled())
            {
                var itrForward = butler.transform.localPosition + itrDirection;
                var itrDestinationWalkPath = m_layout.FindPath(butler.transform.localPosition, itrForward, false);
                if (itrDestinationWalkPath != null)
                {
                    butler.Move(itrDestinationWalkPath);
                    return;
                }
            }
        }
        else
        {
            foreach (var itrDirection in GetZXAxialForwardDirections(dir))
            {
                // バトラーが向いている方向と進もうとしている方向がほとんど同じだったら、そっちに進む.
                if (butler.PathTracker != null && !butler.PathTracker.IsEnd && Vector3.Dot(itrDirection, butler.PathTracker.TargetDirection) > Mathf.Cos(Mathf.PI / 180f))
                {
                    return;
                }

                var itrForward = butler.transform.localPosition + itrDirection;
                var itrDestinationWalkPath = m_layout.FindPath(butler.transform.localPosition, itrForward, false);
                // Moves one cell to the first reachable candidate. If none is reachable, the
                // butler is left as it was.
                if (itrDestinationWalkPath != null)
                {
                    butler.Move(itrDestinationWalkPath);
                    return;
                }
            }
        }
    }
    // ヒロインにぶつかったときに呼び出す.
    private void CollideButler(ButlerBehaviour butler)
    {
        // Bumps into the heroine are ignored while cooking is in progress.
        if (floorMaster.IsCooking())
        {
            return;
        }

        CollideButler(butler, butler.HeroineObj.transform.localPosition);
    }

    /// <summary>
    /// Bumps between the two butlers are not blocked during cooking, unlike heroine bumps.
    /// </summary>
    private void CollideButler2(ButlerBehaviour butler)
    {
        CollideButler(butler, butler.OtherButlerObj.transform.localPosition);
    }

    private void SpeakButler(ButlerBehaviour butler)
    {
        // Routes idle talk to the speaker object for the reporting character; a null speaker keeps
        // it silent.
        if (!butler.IsIdol)
        {
            if (m_butlerspeak != null)
            {
                m_butlerspeak.NormalSpeak();
            }
        }
        else
        {
            if (m_idolassistantspeak != null)
            {
                m_idolassistantspeak.NormalSpeak();
            }
        }
    }

    // 経路をヒロインにセットする.
    public void SetWalkPath(Vector3[] path)
    {
		// During the tutorial a missing random walker is not recreated, and the path is then
		// dropped.
		var randomWalker = m_heroine_obj.GetComponent<ChefRandomWalkBehaviour>();
		if (randomWalker == null && !RestaurantManager.Instance.IsTutorial)
		{
        	// 作業用に置いておくと作業時に邪魔なので、その時以外のRandomWalkBehaviourは消しておく.
            var chef = m_heroine_obj.GetComponent<ChefBehaviour>();
            if (chef != null)
            {
                GameObject.Destroy(chef);
                // RandomWalkが再開したときのために改めてRandomWalkBehaviourはつける.
                randomWalker = m_heroine_obj.AddComponent<ChefRandomWalkBehaviour>();
                randomWalker.OnMoveEnd += MoveChef;
            }
		}
		if (randomWalker != null)
		{
        	// Overwrites the caller's first path point with the heroine's current position, so the
        	// path must have at least one element. The same array the caller passed is changed.
        	path[0] = randomWalker.transform.localPosition;
        	randomWalker.WalkPath(path, Vector3.forward);
		}
    }

    public Vector3[] GetChefCookingPath(out Quaternion rot, TableInfo table)
    {
        Vector3[] walkPath = null;

        Vector3 curCookingPos = table.Pos;
        rot = Quaternion.identity;

        Vector3 heroinePos = m_heroine_obj.transform.localPosition;
        Vector3 butlerPos = m_butler_obj.transform.localPosition;

        float min_dist = float.MaxValue;
        int curDir = -1;
        
        // Pass 0 skips standing spots within one cell of the butler. Pass 1 runs only if pass 0
        // found nothing, and it accepts those spots as well.
        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                if (table.IsAvailableDir(j))
                {
                    Vector3 dir = FloorLayout.GetDir(j);
                    Vector3 cookingPos = table.Pos + dir * MapGridSize;

                    // バトラーが立ってる目的地には、料理長が行けなくなるためスキップ.
                    if ((0 == i) && (Vector3.Distance(cookingPos, butlerPos) < MapGridSize))
                    {
                        continue;
                    }

                    // The spot nearest the heroine wins. For example, with the table at (5,0,5),
                    // spots (5,0,6) and (6,0,5), and the heroine at (5,0,8), the distances are 2
                    // and about 3.16, so (5,0,6) is chosen. Ties keep the lower direction index.
                    float tmp_dist = Vector3.Distance(cookingPos, heroinePos);

                    if (tmp_dist < min_dist)
                    {
                        min_dist = tmp_dist;
                        curDir = j;
                        curCookingPos = cookingPos;
                        // The chef ends facing the table.
                        rot = Quaternion.LookRotation(-dir, Vector3.up);
                    }
                }
            }

            if (curDir != -1)
            {
                break;
            }
        }

        if (curDir != -1)
        {
            // Returns null when the table has no usable direction (rot stays identity) or when
            // FindPath finds no route. Needs both heroine and butler to exist.
            walkPath = m_layout.FindPath(heroinePos, curCookingPos, false);
        }

        return walkPath;
    }

    // 一定時間ごとにヒロインにお出迎えのメッセージをしゃべらせる.
    public void SpeakWelcomeMessage()
    {
        var now = TimeUtil.GetNowTime();

        if (now < m_last_welcome_message_time + WelcomeMessageWait)
        {
            return;
        }

        var chef = m_heroine_obj.GetComponent<ChefBehaviour>();

        // A ChefBehaviour takes priority; the random walker speaks only when it is absent.
        if (chef != null)
        {
            chef.PopText(UserData.GetWelcomeComment());
        }
        else
        {
            var randomWalker = m_heroine_obj.GetComponent<ChefRandomWalkBehaviour>();
            if (randomWalker != null)
            {
                randomWalker.PopText(UserData.GetWelcomeComment());
            }
        }

        // Updated even when neither component was found, so the wait restarts anyway.
        m_last_welcome_message_time = now;
    }

    // バトラーの方がタッチされた時等に吹き出しを閉じるための処理.
    public void CancelButlerMessage(Vector3 pos)
    {
        if (m_butler_obj == null)
        {
            return;
        }

        Vector3 butler_pos = m_butler_obj.transform.localPosition;
        // Keeps the speech bubble when the butler is inside a box running from 1 unit below to 3
        // units above pos on both x and z. For example, with pos (2,0,2), a butler at (4,0,1)
        // keeps speaking.
        if(butler_pos.x >= (pos.x - 1.0f) && butler_pos.x <= (pos.x + 3.0f)
            && butler_pos.z >= (pos.z - 1.0f) && butler_pos.z <= (pos.z + 3.0f))
        {
            return;
        }

        var character = m_butler_obj.GetComponent<Character>();
        if (character != null)
        {
            character.DestroyPop();
        }
        if (m_butlerspeak != null)
        {
            // Restarting the speak timer makes the closed bubble count as a fresh start for the
            // next message.
            m_butlerspeak.ResetSpeakTimer();
        }
    }

    // ランダム移動に戻す.
    public void ToRandomWalk()
    {
        // ランダムウォークの振る舞いを設定する.
        ChefRandomWalkBehaviour chef = m_heroine_obj.AddComponent<ChefRandomWalkBehaviour>();
        // AddComponent adds this walker even if the heroine already has one.
        chef.OnMoveEnd += MoveChef;

		// ここで同期的に実行しておかないと、料理長がスタート位置で止まってしまって次回調理までずっと止まったままになってしまう.
		MoveChef(chef);
    }

    // 食材の素材数が足りないとき  バトラーがセリフを喋ります.
    public void PoorFoodStockSpeak()
    {
        // Nothing is said unless the main butler's speech object exists, which it does not in the
        // tutorial. When an assistant is present, the assistant speaks instead of the butler.
        if (m_butlerspeak != null)
        {
            if (m_idolassistantspeak != null)
            {
                m_idolassistantspeak.PoorFoodStockSpeak();
            }
            else
            {
                m_butlerspeak.PoorFoodStockSpeak();
            }
        }
    }
}

} // end namespace Restaurant
