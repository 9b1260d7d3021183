using UnityEngine;

using FenvaVel.Unity;
using Squid.Tiers;

public class StatHumbieAnimator : MonoBehaviour {

    string m_anim=null;
    /// <summary>
    /// The request is deferred and applied on the next Update. Only the last request in a frame
    /// takes effect.
    /// </summary>
    public void SetAnim( string anim )
    {
        m_anim = anim;
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if( m_anim != null )
        {
            // Starts the clip looping, then clears the request so the clip is not restarted every
            // frame.
            GetComponent<AnimHelper>().SetAnim(m_anim, FenvaVel.Unity.AnimUtil.PlayMode.Start, FenvaVel.Unity.AnimUtil.WrapMode.Loop);
            m_anim = null;
        }
	}

}
