/*
 * Splash overlay shown only on the first load. After five seconds it fades its sprites to clear
 * over one second, then fades the background's alpha to zero over another second and deactivates
 * itself.
 */
using UnityEngine;
using System.Collections;

public class HeadphonesSplash : MonoBehaviour {

    const float DELAY_BEFORE_FADEOUT = 5.0f;
    const float FADEOUT_DURATION = 1.0f;
    
    public SpriteText headphonesLabel;
    
    public Renderer bgRenderer;
    public Renderer[] spriteRenderers;

    private SystemLanguage m_currentLanguage;
    
    void Start()
    {
        // Disable if this is not the first time loading
    	if(Time.time != 0.0f)
    	{
    		gameObject.SetActive(false);
    		return;
    	}
    	
    	Invoke("Disappear", DELAY_BEFORE_FADEOUT);
    }

    void Disappear()
    {
        StartCoroutine(DisappearRoutine());
    }

    IEnumerator DisappearRoutine()
    {
        float startTime = Time.time;
        while (Time.time < (startTime + FADEOUT_DURATION))
        {
            foreach(Renderer ren in spriteRenderers)
            {
                // Elapsed seconds serve directly as the lerp factor, which spans 0 to 1 only
                // because FADEOUT_DURATION is 1; at 0.5 s the sprites are half transparent.
                ren.material.color=Color.Lerp(Color.white, Color.clear, Time.time - startTime);
            }

            yield return new WaitForEndOfFrame();
        }

        foreach(Renderer ren in spriteRenderers)
        {
            ren.material.color=Color.clear;
        }

        yield return new WaitForEndOfFrame();

        // fade out the background
        startTime = Time.time;
        
        while (Time.time < (startTime + FADEOUT_DURATION))
        {
            bgRenderer.material.color=Color.Lerp(Color.grey,new Color(0.5f,0.5f,0.5f,0f), Time.time - startTime);
            yield return new WaitForEndOfFrame();
        }
        
        gameObject.SetActive(false);
	}
}
