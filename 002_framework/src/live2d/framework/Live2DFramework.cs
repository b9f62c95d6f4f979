/*
 * Keeps one process-wide IPlatformManager in a static field. setPlatformManager replaces it and
 * getPlatformManager returns it, which is null until the first set.
 */
using live2d;
using live2d.framework;

namespace live2d.framework
    {
    public class Live2DFramework
        {
        static IPlatformManager platformManager;

        public static IPlatformManager getPlatformManager()
            {
            return platformManager;
            }

        public static void setPlatformManager(IPlatformManager platformManager)
            {
            Live2DFramework.platformManager = platformManager;
            }
        }
    }
