/*
 * Instantiates an animated effect prefab; each Play call restarts its animation with one of
 * several textures on a named plane. Init must run before Play. It parents the effect under the
 * FbxAdjuster child, finds the plane and builds one material per texture path, and OnDestroy
 * destroys those materials.
 */
using UnityEngine;

public class ReplaceableFbxEffect : MonoBehaviour {
    [SerializeField]
    GameObject m_prefabEff;
    [SerializeField]
    string m_planeName;
    
    GameObject m_plane;
    Animation m_anim;
    Material[] m_mtrls;
    
    public void Init(string[] texPaths) {
        Transform adjuster = transform.Find("FbxAdjuster");
        GameObject eff = GameObject.Instantiate(m_prefabEff) as GameObject;
        eff.transform.parent = adjuster;
        eff.transform.localPosition = Vector3.zero;
        eff.transform.localRotation = Quaternion.identity;
        eff.transform.localScale = Vector3.one;
        
        m_anim = eff.GetComponent<Animation>();
        m_anim.Stop();
        
        m_plane = null;
        // If several renderers carry the plane name, the last one found is used.
        foreach(Renderer r in eff.GetComponentsInChildren<Renderer>()) {
            if(r.gameObject.name == m_planeName) {
                m_plane = r.gameObject;
            }
            
        }
        
        if(m_plane == null) return;
        
        int cnt = texPaths.Length;
        if(cnt <= 0) return;
        
        m_mtrls = new Material[cnt];
        
        for(int i = 0; i < cnt; i++) {
            Texture2D tex = Resources.Load( texPaths[i] ) as Texture2D;
            // Each material copies the plane's shared material and differs only in its main
            // texture; Play swaps which copy the plane uses instead of editing a material in
            // place.
            Material mtrl = new Material(m_plane.renderer.sharedMaterial);
            mtrl.mainTexture = tex;
            m_mtrls[i] = mtrl;
        }
    }
    
    void OnDestroy() {
        if(m_mtrls == null) return;
        foreach(Material mtrl in m_mtrls) {
            Destroy(mtrl);
        }
        m_mtrls = null;
    }
    
    public void Play(int index) {
        if(m_anim == null || index >= m_mtrls.Length)return;
        
        m_plane.renderer.sharedMaterial = m_mtrls[index];
        m_anim.Rewind();
        m_anim.Play();
    }
}
