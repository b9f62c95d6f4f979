/*
 * Holds the running and the currently available client version numbers.
 */
using UnityEngine;

namespace IxtaVel
{
    public class SystemVersion
    {
        public uint now_client_version;    // 現在動いているクライアントバージョン
        public uint available_client_version;  // 現在利用可能なクライアントバージョン
    }
}
