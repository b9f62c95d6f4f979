/*
 * Generates sound handles and reports whether the plugin is used on Android or the iPhone player.
 */
using UnityEngine;

public class soundPlugin
{
    private static int handle = 0;
    /// <summary>
    /// Handles are multiples of 256 from 256 up to 0xFFFF00, wrapping back to 256 at 1&lt;&lt;24.
    /// </summary>
    public static int genHandle()
    {
        handle += 256;
        handle &= ~0xff;
        if (handle >= 1 << 24) handle = 256;
        return handle;
    }

    public static bool isUsePlugin()
    {
        if ( Application.platform == RuntimePlatform.Android )
        {
            return true;
        }
        else if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            return true;
        }
        else {
            return false;
        }
    }
}
