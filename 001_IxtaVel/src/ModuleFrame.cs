/*
 * Stacks modules top to bottom under a new GameObject named root and returns a ModuleBase on it
 * sized to the stack. One Build creates each module from a BuildConfig through ModuleFactory; the
 * other lays out existing modules, skipping nulls, and attaches them. Both place each module half
 * its height below a running cursor, add margin between neighbours, then raise root by half the
 * total height so the stack is centered on it. The Make helpers build configs for titles and
 * buttons.
 */
using System.IO;
using System.Reflection;
using UnityEngine;

public class ModuleFrame {
    // frame設定
    public class BuildConfig {
        public Module.TYPE type;
        public object param;
    }

    /// <summary>
    /// Example: heights 100 and 50 with margin 10 place modules at -50 and -135, total height 160,
    /// and root rises by 80, so the stack spans 80 to -80 about root.
    /// </summary>
    public static ModuleBase Build(BuildConfig[] configs, float margin, Module.Handler handler = null)
    {
        // フレームの元となるGameObject
        GameObject go = new GameObject("root");

        // 幅、高さを算出する
        float width = 0f;
        float height = 0f;

        // 高さに沿って下に配置していく
        float next = 0f;
        for (int i = 0; i < configs.Length; ++i) {
            var config = configs[i];
            var module = ModuleFactory.Create(config.type, config.param, go, handler);
            module.transform.localPosition = new Vector3(
                module.transform.localPosition.x,
                next - (0.5f * module.Height),
                (module.transform.localPosition.z - 0.01f));    // 俺ウィンドウ(割ポリが先に来てほしいので-0.01f

            // Width is the widest module; height sums module heights plus margins.
            width = Mathf.Max(module.Width, width);
            height += module.Height;
            next -= module.Height;

            // 末っ子じゃなかったら
            if (i != configs.Length - 1) {
                // 次の土台高さをマージン分ズラす
                height += margin;
                // Margin goes only between modules, never after the last.
                next -= margin;
            }
        }

        // GameObject全体を持ち上げる
        go.transform.localPosition = new Vector3(
            go.transform.localPosition.x,
            height * 0.5f,
            go.transform.localPosition.z);

        // ダイアログの大きさを持たせるモジュールを当てる
        ModuleBase component = go.AddComponent<ModuleBase>();
        // The returned component carries only the stack's width and height.
        component.SetSize(width, height);

        return component;
    }

    public static ModuleBase Build(ModuleBase[] modules, float margin = 0f)
    {
        // フレームの元となるGameObject
        GameObject go = new GameObject("root");

        // 幅、高さを算出する
        float width = 0f;
        float height = 0f;

        // 高さに沿って下に配置していく
        float next = 0f;
        for (int i = 0; i < modules.Length; ++i) {
            var module = modules[i];
            // Nulls are skipped, but the margin test uses the array length, so a null last entry
            // still leaves a margin after the module before it.
            if (module == null) {
                continue;
            }
            module.transform.localPosition = new Vector3(
                module.transform.localPosition.x,
                next - (0.5f * module.Height),
                (module.transform.localPosition.z - 0.01f));    // 俺ウィンドウ(割ポリが先に来てほしいので-0.01f

            GameObjectUtil.Attatch(module.gameObject, go, true);

            width = Mathf.Max(module.Width, width);
            height += module.Height;
            next -= module.Height;

            // 末っ子じゃなかったら
            if (i != modules.Length - 1) {
                // 次の土台高さをマージン分ズラす
                height += margin;
                next -= margin;
            }
        }

        // GameObject全体を持ち上げる
        go.transform.localPosition = new Vector3(
            go.transform.localPosition.x,
            height * 0.5f,
            go.transform.localPosition.z);

        // ダイアログの大きさを持たせるモジュールを当てる
        ModuleBase component = go.AddComponent<ModuleBase>();
        component.SetSize(width, height);

        return component;
    }

    public static BuildConfig MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE title_type)
    {
        BuildConfig config = new BuildConfig();
        ModDialogTitle.Param p = new ModDialogTitle.Param();
        p.title_type = title_type;
        config.type = Module.TYPE.DLG_TITLE;
        config.param = p;
        return config;
    }

    /// <summary>
    /// Height defaults to 0 when the caller omits it.
    /// </summary>
    public static BuildConfig MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE btn_type, float width, float height = 0f)
    {
        BuildConfig config = new BuildConfig();
        ModDialogBtn.Param p = new ModDialogBtn.Param();
        p.width = width;
        p.height = height;
        p.btn_type = btn_type;
        config.type = Module.TYPE.DLG_BUTTON;
        config.param = p;

        return config;
    }


}
