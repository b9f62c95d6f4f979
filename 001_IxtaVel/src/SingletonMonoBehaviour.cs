using UnityEngine;

/// <summary>
/// シングルトンの MonoBehaviour の基底. インスタンスの管理は派生クラスが持つ.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
}
