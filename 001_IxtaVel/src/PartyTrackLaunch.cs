/*
 * Sends analytics calls to the Partytrack SDK through a single scene component that static methods
 * reach through s_Instance. Awake registers the component, and Start sends the start call. Each
 * static entry point forwards to an instance method that wraps the SDK call in a coroutine started
 * on this component, so the static methods can only be used after Awake has run.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// パーティートラック起動クラス.
/// </summary>
public class PartyTrackLaunch : MonoBehaviour
{
    /// <summary>
    /// The last component to run Awake wins; until any has run, the static methods have no target.
    /// </summary>
    static PartyTrackLaunch s_Instance;

    #region メンバー関数
    IEnumerator startFunc()
    {
        //PartyTrack開始
        Partytrack.start(0, "YOUR_PARTYTRACK_APP_KEY");

        // The SDK call runs synchronously inside StartCoroutine, before this first yield; the
        // coroutine then finishes on a later frame.
        yield return 1;
    }

    void sendStart()
    {
        StartCoroutine(startFunc());
    }

    IEnumerator eventFunc(PartyTrackDef.EVENT_ID eventId)
    {
        //PartyTrackイベント送信
        Partytrack.sendEvent((int)eventId);

        yield return 1;
    }

    void sendEvent(PartyTrackDef.EVENT_ID eventId)
    {
        StartCoroutine(eventFunc(eventId));
    }

    static IEnumerator paymentFunc(string itemName,int itemPrice)
    {
        //PartyTrack課金情報送信
        Partytrack.sendPayment(itemName, 1, "JPY", itemPrice);

        yield return 1;
    }

    void sendPayment(string itemName,int itemPrice)
    {
        StartCoroutine(paymentFunc(itemName, itemPrice));
    }

    IEnumerator configureFunc(string paramValue)
    {
        Partytrack.setConfigure(Partytrack.ClientID, paramValue);

        yield return 1;
    }

    void sendId(string paramValue)
    {
        StartCoroutine(configureFunc(paramValue));
    }
    #endregion

    void Awake()
    {
        // Set in Awake so that other scripts' Start methods can already use the static senders.
        s_Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Start runs after every Awake, so the start call is sent once per component, when it
        // first becomes active.
        s_Instance.sendStart();
    }

    public static void SendEvent(PartyTrackDef.EVENT_ID eventId)
    {
        s_Instance.sendEvent(eventId);
    }

    public static void SendLevelUpEvent(int level)
    {
        PartyTrackDef.EVENT_ID eventId;
        // Only levels 2 to 20 have an event; for example, level 1 or 21 reaches the default case
        // and sends nothing.
        switch (level)
        {
            case 2:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_002;
                break;
            case 3:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_003;
                break;
            case 4:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_004;
                break;
            case 5:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_005;
                break;
            case 6:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_006;
                break;
            case 7:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_007;
                break;
            case 8:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_008;
                break;
            case 9:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_009;
                break;
            case 10:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_010;
                break;
            case 11:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_011;
                break;
            case 12:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_012;
                break;
            case 13:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_013;
                break;
            case 14:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_014;
                break;
            case 15:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_015;
                break;
            case 16:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_016;
                break;
            case 17:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_017;
                break;
            case 18:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_018;
                break;
            case 19:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_019;
                break;
            case 20:
                eventId = PartyTrackDef.EVENT_ID.LEVELUP_020;
                break;
            default:
                return;
        }
        SendEvent(eventId);
    }

    public static void SendPayment(string itemName, int itemPrice)
    {
        s_Instance.sendPayment(itemName, itemPrice);
    }

    public static void SendID(string paramValue)
    {
        s_Instance.sendId(paramValue);
    }
}
