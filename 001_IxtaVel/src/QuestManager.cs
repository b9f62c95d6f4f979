/*
 * Runs quest load, quest check and progress-check requests as coroutines on one live component.
 * The static entry points forward to the instance registered in Awake. If no instance exists, they
 * return at once and the callback is never invoked.
 */
using UnityEngine;

public class QuestManager : MonoBehaviour {
    private static QuestManager s_instance;


    public QuestManager()
    {
    }


    public static QuestManager Instance {
        get {
            return s_instance;
        }
    }


    /// <summary>
    /// With no awake component this returns without starting QuestWork.RequestLoad, so cb_func is
    /// never called.
    /// </summary>
    public static void QuestLoad(QuestWork.QuestLoadCallback cb_func, bool reboot = false, bool tutorial = false) {
        if (Instance == null) { return; }
        Instance.questLoad(cb_func, reboot, tutorial);
    }


    private void questLoad(QuestWork.QuestLoadCallback cb_func, bool reboot, bool tutorial) {
        StartCoroutine(QuestWork.RequestLoad(cb_func, reboot, tutorial));
    }


    public static void QuestCheck(QuestWork.QuestCheckCallback cb_func, bool reboot = false, bool tutorial = false) {
        if (Instance == null) { return; }
        Instance.questCheck(cb_func, reboot, tutorial);
    }


    private void questCheck(QuestWork.QuestCheckCallback cb_func, bool reboot, bool tutorial) {
        StartCoroutine(QuestWork.RequestCheck(cb_func, reboot, tutorial));
    }


    public static void QuestCheckProgress(QuestWork.QuestCheckProgressCallback cb_func) {
        if (Instance == null) { return; }
        Instance.questCheckProgress(cb_func);
    }


    private void questCheckProgress(QuestWork.QuestCheckProgressCallback cb_func) {
        StartCoroutine(QuestWork.RequestCheckProgress(cb_func));
    }


    /// <summary>
    /// A later Awake replaces an earlier instance. QuestWork.Clear runs before any request can
    /// start here.
    /// </summary>
    void Awake () {
        s_instance = this;
        QuestWork.Clear();
	}


	void Start () {
	}


	void Update () {
	}


    /// <summary>
    /// Afterwards static requests are ignored; coroutines started on this component stop with it.
    /// </summary>
    void OnDestroy() {
        s_instance = null;
    }
}
