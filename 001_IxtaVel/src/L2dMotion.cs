/*
 * Drives a Live2D model's body motions and facial expressions for one character. Motion files load
 * asynchronously through the scenario's shared ResourceManager, keyed by a packed character/motion
 * id, and parsed motions stay cached. A looping idle motion plays on the main queue, and a
 * one-shot motion can interrupt it; the idle restarts when the one-shot finishes. Eye and mouth
 * expressions run on their own queue managers, with optional eye, cheek, mouth and face-angle
 * overrides laid on top. Call Init, then InitByModel, then each frame CheckLoad to finish pending
 * loads and Update to write parameters; Term releases pending loads.
 */
using System;
using System.Collections.Generic;

using L2dDefinition;

using UnityEngine;

public class L2dMotion
{
    private const string ROOT_DIRECTORY = "Live2d/Motions/";

    /// <summary>
    /// Scale between the normalized face angle (-1..1) and the model's angle parameters: Update
    /// multiplies by it (0.5 becomes 15), and GetFaceAngle divides by it (15 becomes 0.5).
    /// </summary>
    private const float FACE_ANGLE_LIMIT = 30.0F;
    
    /// <summary>
    /// The idle and one-shot motions are both started on this manager; the queue numbers it returns
    /// go into m_idleQueueNo and m_oneShotQueueNo.
    /// </summary>
    private live2d.MotionQueueManager m_mainMotionMgr;

    private live2d.Live2DMotion m_motionIdle;
    /// <summary>
    /// Non-null while a one-shot is playing, which keeps Update and PlayIdleMotion from starting
    /// the idle motion.
    /// </summary>
    private live2d.Live2DMotion m_motionOneshot;

    /// <summary>
    /// Union id to resource handle for loads still in flight; CheckLoad removes each entry once its
    /// load is done.
    /// </summary>
    private Dictionary<int, int> m_loadingMotionHandles;
    /// <summary>
    /// Cache of parsed motions by union id, so a repeated request plays at once without loading
    /// again.
    /// </summary>
    private Dictionary<int, live2d.Live2DMotion> m_loadedMotions;

    /// <summary>
    /// Union ids of the latest idle and one-shot requests; CheckLoad compares each finished load
    /// against them to decide what to play.
    /// </summary>
    private int m_idleUnionId;
    private int m_oneShotUnionId;

    private live2d.MotionQueueManager m_eyeExpMgr;
    private live2d.MotionQueueManager m_mouthExpMgr;

    /// <summary>
    /// Expression label to expression motion, filled from eye.json and mouth.json in InitByModel.
    /// </summary>
    protected Dictionary<string, live2d.AMotion> m_eyeExps;
    protected Dictionary<string, live2d.AMotion> m_mouthExps;

    /// <summary>
    /// Override values, where a negative value means the override is off; Init and ResetExpression
    /// set them to -1.
    /// </summary>
    private float m_eyeOpen;
    private float m_cheekBrush;
    private float m_mouthOpen;

    /// <summary>
    /// Expression change timing: the finish value is a duration in seconds, and the start value is
    /// the Time.time when the expression began.
    /// </summary>
    private float m_finishChangeEyeExp;
    private float m_startChangeEyeExp;

    private float m_finishChangeMouthExp;
    private float m_startChangeMouthExp;

    /// <summary>
    /// Cached model parameter indices, -1 until InitByModel; Update and GetFaceAngle skip any
    /// parameter whose index is -1.
    /// </summary>
    private int m_partsIdx_angleX;
    private int m_partsIdx_angleY;
    private int m_partsIdx_eyeBallX;
    private int m_partsIdx_eyeBallY;
    private int m_partsIdx_eyeLOpen;
    private int m_partsIdx_eyeROpen;
    private int m_partsIdx_tere;
    private int m_partsIdx_mouthOpenY;

    private Vector2 m_faceAngle; // -1 ~ 1
    private Boolean m_faceAngleEnabled;
    /// <summary>
    /// Blend weight passed to setParamFloat for the face and eyeball angle parameters.
    /// </summary>
    private Single m_faceAngleWeight;

    /// <summary>
    /// 0 means no idle motion; SetIdleMotion ignores motion id 0.
    /// </summary>
    private int m_idleMotionId;

    private string m_eyeExpLabel;
    private string m_mouthExpLabel;

    private int m_idleQueueNo;
    private int m_oneShotQueueNo;

    public L2dMotion()
        : base()
    {
    }

    /// <summary>
    /// Must run before any other method, because it creates the managers and dictionaries the rest
    /// of the class uses.
    /// </summary>
    public void Init()
    {
        // モーションマネージャーを作成
        m_mainMotionMgr = new live2d.MotionQueueManager();

        m_motionIdle = null;
        m_motionOneshot = null;

        m_loadingMotionHandles = new Dictionary<int, int>();
        m_loadedMotions = new Dictionary<int, live2d.Live2DMotion>();

        m_eyeExpMgr = new live2d.MotionQueueManager();
        m_mouthExpMgr = new live2d.MotionQueueManager();

        m_eyeExps = null;
        m_mouthExps = null;

        m_eyeOpen = -1;
        m_cheekBrush = -1;

        m_partsIdx_angleX = -1;
        m_partsIdx_angleY = -1;
        m_partsIdx_eyeBallX = -1;
        m_partsIdx_eyeBallY = -1;
        m_partsIdx_eyeLOpen = -1;
        m_partsIdx_eyeROpen = -1;
        m_partsIdx_tere = -1;
        m_partsIdx_mouthOpenY = -1;

        m_mouthOpen = -1;

        m_idleMotionId = 0;

        m_eyeExpLabel = string.Empty;
        m_mouthExpLabel = string.Empty;
    }

    /// <summary>
    /// Handles still loading are unloaded here; cached motions are only dropped, since CheckLoad
    /// already unloaded their resources. Afterwards the managers are null, so Init must run again
    /// before further use.
    /// </summary>
    public void Term()
    {
        ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;

        m_loadedMotions.Clear();

        foreach (KeyValuePair<int, int> loadingMotion in m_loadingMotionHandles)
        {
            resManager.Unload(loadingMotion.Value);
        }

        m_loadingMotionHandles.Clear();

        m_eyeOpen = -1;
        m_cheekBrush = -1;
        m_mouthOpen = -1;

        m_motionOneshot = null;
        m_motionIdle = null;

        m_eyeExps = null;
        m_mouthExps = null;

        m_eyeExpMgr = null;
        m_mouthExpMgr = null;

        m_mainMotionMgr = null;
    }

    /// <summary>
    /// Stops the main queue and forgets both motions so Update stops driving it. Pending loads and
    /// m_idleUnionId are kept, so a load that finishes later can still start the idle motion
    /// through CheckLoad.
    /// </summary>
    public void ResetMotion()
    {
        m_idleMotionId = 0;
        m_motionIdle = null;
        m_motionOneshot = null;
        m_mainMotionMgr.stopAllMotions();
    }

    /// <summary>
    /// Clearing the labels lets the next SetEyeExpression or SetMouthExpression with the same label
    /// start again instead of being skipped as a duplicate.
    /// </summary>
    public void ResetExpression()
    {
        m_eyeOpen = -1F;
        m_cheekBrush = -1F;

        m_mouthOpen = -1F;

        m_eyeExpLabel = string.Empty;
        m_mouthExpLabel = string.Empty;

        m_eyeExpMgr.stopAllMotions();
        m_mouthExpMgr.stopAllMotions();
    }

    public void InitByModel(
        string dataRoot,
        int charaId,
        int fashionId,
        live2d.Live2DModelUnity model
    )
    {
        // The file names are appended straight onto the model name, e.g. configName + "eye.json".
        string configName = dataRoot + "config/" + Constants.GetModelName(charaId);

        ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;

        TextAsset jsonText = null;

        // 目
        jsonText = (TextAsset)resManager.GetObject(configName + "eye.json");
        m_eyeExps = live2d.framework.L2DExpressionMotion.loadExpressionJsonV09(jsonText.bytes);

        // 口
        jsonText = (TextAsset)resManager.GetObject(configName + "mouth.json");
        m_mouthExps = live2d.framework.L2DExpressionMotion.loadExpressionJsonV09(jsonText.bytes);

        // パーツ
        m_partsIdx_angleX = model.getParamIndex("PARAM_ANGLE_X");
        m_partsIdx_angleY = model.getParamIndex("PARAM_ANGLE_Y");
        m_partsIdx_eyeBallX = model.getParamIndex("PARAM_EYE_BALL_X");
        m_partsIdx_eyeBallY = model.getParamIndex("PARAM_EYE_BALL_Y");
        m_partsIdx_eyeLOpen = model.getParamIndex("PARAM_EYE_L_OPEN");
        m_partsIdx_eyeROpen = model.getParamIndex("PARAM_EYE_R_OPEN");
        m_partsIdx_tere = model.getParamIndex("PARAM_TERE");
        m_partsIdx_mouthOpenY = model.getParamIndex("PARAM_MOUTH_OPEN_Y");
    }

    public void TermByModel()
    {
    }

    private string GetMotionFileName(int charaId, int motionId)
    {
        // The motion id is zero-padded to three digits, so motion 7 gives "<model name>_007.mtn".
        return string.Format("{0}_{1:d03}.mtn", Constants.GetModelName(charaId), motionId);
    }

    public int EachId2UnionId(int charaId, int motionId)
    {
        // Character id in the high 16 bits, motion id in the low 16: character 3 and motion 12
        // give 0x3000C (196620). Motion ids above 0xFFFF lose their upper bits.
        return (charaId << 16) | (motionId & 0xFFFF);
    }

    public int[] UnionId2EachId(int unionId)
    {
        // Reverses EachId2UnionId: 196620 >> 16 = 3 and 196620 & 0xFFFF = 12.
        int[] eachId = new int[2] { unionId >> 16, unionId & 0xFFFF };
        return eachId;
    }

    /// <summary>
    /// Does nothing if the motion is already cached or already loading, so repeated requests share
    /// one load; CheckLoad later turns the handle into a cached motion.
    /// </summary>
    public void LoadMotion(string dataRoot, int charaId, int motionId)
    {
        int unionId = EachId2UnionId(charaId, motionId);

        if (m_loadedMotions.ContainsKey(unionId))
        {
            return;
        }

        if (m_loadingMotionHandles.ContainsKey(unionId))
        {
            return;
        }

        string fileName = dataRoot + "motion/" + GetMotionFileName(charaId, motionId);

        ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;

        int handle = resManager.Load(fileName, true);

        m_loadingMotionHandles[unionId] = handle;
    }

    /// <summary>
    /// Expects a finished handle. Returns null and logs if the asset or its bytes are missing;
    /// CheckLoad then skips caching and playing.
    /// </summary>
    private live2d.Live2DMotion AssignMotion(int handle)
    {
        ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;

        TextAsset jsonText = (TextAsset)resManager.GetObject(handle);

        if (jsonText == null)
        {
            DebugUtil.LogError("Load Motion Failed");
            return null;
        }

        if (jsonText.bytes == null)
        {
            DebugUtil.LogError("Load Bytes Failed");
            return null;
        }

        live2d.Live2DMotion motion = live2d.Live2DMotion.loadMotion(jsonText.bytes);
        return motion;
    }

    /// <summary>
    /// The target union id is recorded before the cache check, so if the motion is still loading,
    /// CheckLoad plays it when the load finishes. Motion id 0 and a null model are ignored.
    /// </summary>
    public void SetIdleMotion(
        string dataRoot,
        int charaId,
        int motionId,
        live2d.Live2DModelUnity model
    )
    {
        if (motionId == 0)
        {
            return;
        }

        if (model == null)
        {
            return;
        }

        int unionId = EachId2UnionId(charaId, motionId);
        m_idleUnionId = unionId;
        m_idleMotionId = motionId;

        if (m_loadedMotions.ContainsKey(unionId))
        {
            live2d.Live2DMotion motion = m_loadedMotions[unionId];
            PlayIdleMotion(motion);
        }
        else
        {
            LoadMotion(dataRoot, charaId, motionId);
        }
    }

    private void PlayIdleMotion(live2d.Live2DMotion motion)
    {
        // Name Log
        System.Reflection.MethodBase method =
            System.Reflection.MethodBase.GetCurrentMethod();

        DebugUtil.Log(
            string.Format(
                "{0}::{1}()", method.DeclaringType.FullName, method.Name
            )
        );

        // No fades plus looping let the idle motion cycle without a visible seam. If a one-shot is
        // playing, the idle motion waits, and Update starts it once the one-shot finishes.
        motion.setFadeIn(0);
        motion.setFadeOut(0);
        motion.setLoop(true);
        m_motionIdle = motion;

        if (m_motionOneshot == null)
        {
            m_mainMotionMgr.startMotion(m_motionIdle, false);
        }
    }

    public int GetIdleMotion()
    {
        return m_idleMotionId;
    }

    /// <summary>
    /// Same pattern as SetIdleMotion: the request id is recorded first, and the motion plays now if
    /// cached or from CheckLoad once loaded.
    /// </summary>
    public void SetOneShotMotion(
        string dataRoot,
        int charaId,
        int motionId,
        live2d.Live2DModelUnity model,
        L2dModelController controller
    )
    {
        if (motionId == 0)
        {
            return;
        }

        int unionId = EachId2UnionId(charaId, motionId);
        m_oneShotUnionId = unionId;

        if (m_loadedMotions.ContainsKey(unionId))
        {
            live2d.Live2DMotion motion = m_loadedMotions[unionId];
            PlayOneShotMotion(motion);
        }
        else
        {
            LoadMotion(dataRoot, charaId, motionId);
        }
    }

    private void PlayOneShotMotion(live2d.Live2DMotion motion)
    {
        // The one-second fade-in blends in from the current pose. The queue number is kept so
        // Update can tell when the motion ends and resume the idle motion.
        motion.setFadeIn(1000);
        motion.setFadeOut(0);

        m_motionOneshot = motion;
        m_oneShotQueueNo = m_mainMotionMgr.startMotion(m_motionOneshot, false);
    }

    public void SetEyeExpression(string expLabel, live2d.Live2DModelUnity model)
    {
        // An empty label stands for "A". A label equal to the current one returns early, so the
        // expression is not restarted.
        if (expLabel == string.Empty)
        {
            expLabel = "A";
        }

        if (m_eyeExpLabel == expLabel)
        {
            return;
        }

        // The label is stored before the model check, so GetEyeExpression reports it even when no
        // motion was started. "DEFAULT" is recorded but starts nothing.
        m_eyeExpLabel = expLabel;

        if (model == null)
        {
            return;
        }

        if (m_eyeExpLabel == "DEFAULT")
        {
            return;
        }

        if (!m_eyeExps.ContainsKey(m_eyeExpLabel))
        {
            DebugUtil.LogError("Not found exp label: " + m_eyeExpLabel);
            return;
        }

        m_eyeExpMgr.startMotion(m_eyeExps[m_eyeExpLabel], false);

        // The fade-out in milliseconds becomes seconds: 500 ms gives 0.5, and
        // IsChangedEyeExpression turns true 0.5 s after the start.
        m_finishChangeEyeExp = (float)m_eyeExps[m_eyeExpLabel].getFadeOut() / 1000.0F;
        m_startChangeEyeExp = Time.time;
    }

    public string GetEyeExpression()
    {
        return m_eyeExpLabel;
    }

    public Boolean IsChangedEyeExpression()
    {
        // Before any expression starts, both values are 0, so this returns true.
        if ((Time.time - m_startChangeEyeExp) >= m_finishChangeEyeExp)
        {
            return true;
        }

        return false;
    }

    public void SetMouthExpression(string expLabel, live2d.Live2DModelUnity model)
    {
        if (expLabel == string.Empty)
        {
            expLabel = "A";
        }

        if (m_mouthExpLabel == expLabel)
        {
            return;
        }

        // Unlike the eye version, the label is stored only when a model is given, and an unknown
        // label returns without logging.
        if (model == null)
        {
            return;
        }

        m_mouthExpLabel = expLabel;

        if (m_mouthExpLabel == "DEFAULT")
        {
            return;
        }

        if (!m_mouthExps.ContainsKey(m_mouthExpLabel))
        {
            return;
        }

        m_mouthExpMgr.startMotion(m_mouthExps[m_mouthExpLabel], false);

        m_finishChangeMouthExp = (float)m_mouthExps[m_mouthExpLabel].getFadeOut() / 1000.0F;
        m_startChangeMouthExp = Time.time;
    }

    public string GetMouthExpression()
    {
        return m_mouthExpLabel;
    }

    public Boolean IsChangedMouthExpression()
    {
        if ((Time.time - m_startChangeMouthExp) >= m_finishChangeMouthExp)
        {
            return true;
        }

        return false;
    }

    public void SetEyeOpen(float eyeOpen)
    {
        m_eyeOpen = eyeOpen;
    }

    public float GetEyeOpen()
    {
        return m_eyeOpen;
    }

    public void SetCheekBrush(float cheekBrush)
    {
        m_cheekBrush = cheekBrush;
    }

    public float GetCheekBrush()
    {
        return m_cheekBrush;
    }

    public void SetMouthOpen(float mouthOpen)
    {
        m_mouthOpen = mouthOpen;
    }

    public float GetMouthOpen()
    {
        return m_mouthOpen;
    }

    /// <summary>
    /// The angle is normalized to -1..1. The weight is the blend strength Update uses for the angle
    /// and eyeball parameters.
    /// </summary>
    public void SetFaceAngle(Vector2 angle, float weight)
    {
        m_faceAngle = angle;
        m_faceAngleEnabled = true;
        m_faceAngleWeight = weight;
    }

    public void UnsetFaceAngle()
    {
        m_faceAngleEnabled = false;
        m_faceAngleWeight = 0F;
    }

    /// <summary>
    /// Reads the model's current angle parameters and normalizes them, e.g. 15 gives 0.5. Returns
    /// (0,0) when the indices were not found.
    /// </summary>
    public Vector2 GetFaceAngle(live2d.Live2DModelUnity model)
    {
        if (m_partsIdx_angleX == -1 || m_partsIdx_angleY == -1)
        {
            return new Vector2();
        }

        return new Vector2(
            model.getParamFloat(m_partsIdx_angleX) / FACE_ANGLE_LIMIT,
            model.getParamFloat(m_partsIdx_angleY) / FACE_ANGLE_LIMIT
        );
    }

    public void Update(live2d.Live2DModelUnity model)
    {
        // Restores the saved parameters, applies the main motion, and saves the result.
        // Expressions and overrides are written after saveParam, so they do not carry into the
        // state loaded next frame.
        model.loadParam();

        if (m_motionOneshot != null)
        {
            // On the frame the one-shot finishes, the idle motion is restarted and updateParam is
            // not called.
            if (m_mainMotionMgr.isFinished(m_oneShotQueueNo))
            {
                m_motionOneshot = null;

                if (m_motionIdle != null)
                {
                    m_idleQueueNo = m_mainMotionMgr.startMotion(m_motionIdle, false);
                }
            }
            else if (!m_mainMotionMgr.updateParam(model))
            {
                // NOP
            }
        }
        else if (m_motionIdle != null)
        {
            // The idle motion restarts whenever its queue reports it finished.
            if (m_mainMotionMgr.isFinished(m_idleQueueNo))
            {
                m_idleQueueNo = m_mainMotionMgr.startMotion(m_motionIdle, false);
            }
            else if (!m_mainMotionMgr.updateParam(model))
            {
                // NOP
            }
        }

        model.saveParam();

        // 目が開いているか
        float eyeOpen = 0.0F;

        // 表情取得&変化
        if (m_eyeOpen >= 0.0F && m_partsIdx_eyeLOpen != -1)
        {
            // The motion's eye openness is read before expressions apply, and only when the eye
            // override is on.
            eyeOpen = model.getParamFloat(m_partsIdx_eyeLOpen);
        }

        // 目玉Y
        float eyeY = 0.0F;

        if (m_partsIdx_eyeBallY != -1)
        {
            eyeY = model.getParamFloat(m_partsIdx_eyeBallY);
        }

        // Runs between reading the motion values and writing the overrides, so the overrides win
        // over expressions.
        UpdateExpression(model);

        // 目が開いている時にしか、EyeOpenParam を編集しない
        if (m_eyeOpen >= 0.0F)
        {
            if (m_partsIdx_eyeLOpen != -1)
            {
                model.setParamFloat(m_partsIdx_eyeLOpen, m_eyeOpen * eyeOpen, 1F);
            }

            if (m_partsIdx_eyeROpen != -1)
            {
                model.setParamFloat(m_partsIdx_eyeROpen, m_eyeOpen * eyeOpen, 1F);
            }
        }

        if (m_cheekBrush >= 0.0F && m_partsIdx_tere != -1)
        {
            model.setParamFloat(m_partsIdx_tere, m_cheekBrush);
        }

        if (m_mouthOpen >= 0.0F && m_partsIdx_mouthOpenY != -1)
        {
            model.setParamFloat(m_partsIdx_mouthOpenY, m_mouthOpen);
        }

        if (m_faceAngleEnabled)
        {
            if (m_partsIdx_angleX != -1 && m_partsIdx_angleY != -1)
            {
                // Scaled to the model's angle range: (0.5, -0.2) becomes (15, -6).
                Vector2 faceAngle = m_faceAngle * FACE_ANGLE_LIMIT;
                model.setParamFloat(m_partsIdx_angleX, faceAngle.x, m_faceAngleWeight);
                model.setParamFloat(m_partsIdx_angleY, faceAngle.y, m_faceAngleWeight);
            }

            if (m_partsIdx_eyeBallX != -1 && m_partsIdx_eyeBallY != -1)
            {
                Vector2 faceAngle = m_faceAngle;
                // Horizontal eyeball position is three times the normalized x.
                model.setParamFloat(m_partsIdx_eyeBallX, faceAngle.x * 3.0F, m_faceAngleWeight);

                // The vertical offset is added to the current eyeball y. It is applied only when
                // it does not raise the value: y -0.3 from 0.1 gives -0.2 at m_faceAngleWeight,
                // while y +0.3 gets weight 0.
                float newEyeY = eyeY + faceAngle.y * 1.0F;
                model.setParamFloat(m_partsIdx_eyeBallY, newEyeY, ((newEyeY <= eyeY) ? m_faceAngleWeight : 0.0F));
            }
        }
    }

    /// <summary>
    /// Update calls this itself, so calling it again applies the expression layers twice in one
    /// frame.
    /// </summary>
    public void UpdateExpression(live2d.Live2DModelUnity model)
    {
        m_eyeExpMgr.updateParam(model);
        m_mouthExpMgr.updateParam(model);
    }

    /// <summary>
    /// Call each frame. A finished load plays only if it matches the latest idle or one-shot
    /// request; idle wins if both ids are the same. Finished ids are collected and removed after
    /// the loop, because the dictionary cannot change during enumeration.
    /// </summary>
    public void CheckLoad()
    {
        ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;

        List<int> loadedMotionHandles = new List<int>();

        foreach (KeyValuePair<int, int> loadingMotion in m_loadingMotionHandles)
        {
            int handle = loadingMotion.Value;
            int unionId = loadingMotion.Key;

            if (resManager.IsDone(handle))
            {
                live2d.Live2DMotion motion = AssignMotion(handle);
                // The resource is released once parsed; the parsed motion lives on in the cache. A
                // motion that failed to parse is neither cached nor played.
                resManager.Unload(handle);

                loadedMotionHandles.Add(unionId);

                if (motion == null)
                {
                    continue;
                }

                m_loadedMotions[unionId] = motion;

                if (unionId == m_idleUnionId)
                {
                    PlayIdleMotion(motion);
                }
                else if (unionId == m_oneShotUnionId)
                {
                    PlayOneShotMotion(motion);
                }
            }
        }

        foreach (int loadedMotionHandle in loadedMotionHandles)
        {
            m_loadingMotionHandles.Remove(loadedMotionHandle);
        }
    }

    public Boolean IsLoadingIdle()
    {
        // True while the latest idle request is still pending. It turns false once CheckLoad
        // processes the load, even if parsing failed.
        return m_loadingMotionHandles.ContainsKey(m_idleUnionId);
    }

    public Boolean IsLoadingOneShot()
    {
        return m_loadingMotionHandles.ContainsKey(m_oneShotUnionId);
    }
}
