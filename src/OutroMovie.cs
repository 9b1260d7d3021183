/*
 * Plays the scripted outro cutscene. StartAnimSequence starts a coroutine that waits a delay and,
 * unless started on Start, pauses game music and puts the player in results mode. It then shows
 * the outro objects, turns off the listed lights, starts the music and five animations, and cuts
 * through eight cameras at fixed times measured from one start time. Between cuts it scales and
 * recolors Alphie with tweens and fires ink particles. At 25 s it fades to black, restores the
 * lights, runs the callback and hides the outro objects.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using FenvaVel.Unity;

public class OutroMovie : MonoBehaviour 
{
    public GameObject outroObjects;
	public Camera cam1;
	public Camera cam2;
	public Camera cam3;
	public Camera cam4;
	public Camera cam5;
	public Camera cam6;
	public Camera cam7;
	public Camera cam8;
	
	public Animation animAlphie;
	public Animation animAngler;
	public Animation animGoblin;
	public Animation animMilfie;
	public Animation animShark;
	
	public Transform alphieScaleTransform;
	
	public ParticleSystem[] inkParticles;
	public ParticleSystem[] inkParticles2;
	
	public TweenScale alphieTweenScale;
	public TweenColor  alphieTweenColor;
	
	private Color alphieStartColor;
	
	public bool playOnStart;

	public AudioSource outroMusicSource;

    public Light[] lightsTurnOffForOutro;
    public TweenColor fadeToBlackTween;
	
	/// <summary>
	/// Seconds after the initial delay ends; the cuts happen in this order, so each value must be
	/// later than the one before.
	/// </summary>
	public float swapToCam2At = 2.1f;
	public float swapToCam3At = 4.21f;
	public float swapToCam4At = 9.21f;
	public float swapToCam5At = 10.28f;
	public float swapToCam6At = 14.14f;
	public float swapToCam7At = 16.07f;
	public float swapToCam8At = 20.16f;
	
    void Awake()
    {
        outroObjects.SetActive(false);
    }

	// Use this for initialization
	void Start () 
	{
		if(playOnStart)
		{
			StartAnimSequence(1, Test, true);
		}
	}

    void Test()
    {
        UnityEngine.Debug.LogError("Action invoked after completion of outro");
    }

	public void StartAnimSequence(float delay, System.Action action, bool isOnStart = false)
	{             
        UnityEngine.Debug.LogError("OutroMovie.StartAnimSequence");
        StartCoroutine(DoCameraSwitching(delay,action, isOnStart));
		// The coroutine runs only as far as its first wait before this returns, so this color is
		// captured before any color tween uses it.
		alphieStartColor = alphieTweenColor.color;
	}
	
	IEnumerator DoCameraSwitching(float delay, System.Action action, bool isOnStart)
	{
        fadeToBlackTween.Reset();
        yield return new WaitForSeconds(delay);
        UnityEngine.Debug.LogError("OutroMovie.StartAnimSequence - delay " + delay + " finished, go!");
		if(!isOnStart)
		{
		    MusicMan musicMan = GameObjUtil.GetComponent<MusicMan>("Music");
			musicMan.Current.Pause();
			FunGame.player.GetComponent<SquidMove>().ResultsMode();
		}
		
        outroObjects.SetActive(true);
		animShark.gameObject.SetActive(true);

        foreach (var l in lightsTurnOffForOutro)
        {
            l.enabled = false;
        }
        
        if(outroMusicSource!=null && outroMusicSource.clip != null)
        {
			outroMusicSource.Play();
        }
        else
        {
            UnityEngine.Debug.LogError("OUTRO MUSIC NOT HOOKED UP!");
        }
		
        animAlphie.Play();
			
		animAngler.Play();
		animGoblin.Play();
		animMilfie.Play();
		animShark.Play();
		
		// Every later wait compares against this one start time, so each threshold is absolute
		// rather than relative to the step before.
		float startTime = Time.time;
		
		cam1.enabled = true;
		while(Time.time - startTime<swapToCam2At)
		{
			yield return null;
		}
			
		cam1.enabled = false;
		cam2.enabled = true;
		
		while(Time.time - startTime<swapToCam3At)
		{
			yield return null;
		}
			
		cam2.enabled = false;
		cam3.enabled = true;
		// Alphie jumps to 1.5 at the camera 3 cut, which is where the later scale tween starts.
		alphieScaleTransform.localScale = new Vector3(1.5f,1.5f,1.5f);
		
		while(Time.time - startTime<swapToCam3At)
		{
			yield return null;
		}
			
		foreach(ParticleSystem p in inkParticles)
		{
			p.Play();	
		}
		
		while(Time.time - startTime<swapToCam3At+1.75f)
		{
			yield return null;
		}
		
		// Starts at 5.96 s (4.21 + 1.75) and darkens Alphie to black over 1.5 s.
		alphieTweenColor.from = alphieStartColor;
		alphieTweenColor.to = Color.black;
		alphieTweenColor.duration = 1.5f;
		alphieTweenColor.Play(true);
		
		while(Time.time - startTime<swapToCam3At+1.5f)
		{
			yield return null;
		}
			
		foreach(ParticleSystem p in inkParticles2)
		{
			p.Play();	
		}
			
		while(Time.time - startTime<swapToCam3At+2f)
		{
			yield return null;
		}
		
		// At 6.21 s, scales Alphie from 1.5 to 2.5 over 2.5 s, finishing at 8.71 s, before camera
		// 4 at 9.21 s.
		alphieTweenScale.duration = 2.5f;
		alphieTweenScale.from = new Vector3(1.5f,1.5f,1.5f);
		alphieTweenScale.to = new Vector3(2.5f,2.5f,2.5f);
		alphieTweenScale.Play(true);

		while(Time.time - startTime<swapToCam4At)
		{
			yield return null;
		}
		
		cam3.enabled = false;
		cam4.enabled = true;
		
		while(Time.time - startTime<swapToCam5At)
		{
			yield return null;
		}
		
		foreach(ParticleSystem p in inkParticles2)
		{
			p.Play();	
		}
		
		// Snaps to 3.2 at the camera 5 cut, the start value of the next grow tween.
		alphieScaleTransform.localScale = new Vector3(3.2f,3.2f,3.2f);
		cam4.enabled = false;
		cam5.enabled = true;

		while(Time.time - startTime<swapToCam5At)
		{
			yield return null;
		}
		
		// Grows 3.2 to 6.1 over 1.5 s as camera 5 takes over, well before the shrink below.
		alphieTweenScale.duration = 1.5f;
		alphieTweenScale.from = new Vector3(3.2f,3.2f,3.2f);
		alphieTweenScale.to = new Vector3(6.1f,6.1f,6.1f);
		alphieTweenScale.Play(true);
		
		while(Time.time - startTime<12.77f)
		{
			yield return null;
		}
		
		// At 12.77 s, shrinks Alphie from 6.1 to 1 over 0.5 s, finishing before camera 6 at 14.14
		// s.
		alphieTweenScale.duration = 0.5f;
		alphieTweenScale.from = new Vector3(6.1f,6.1f,6.1f);
		alphieTweenScale.to = Vector3.one;
		alphieTweenScale.Play(true);
		
		while(Time.time - startTime<swapToCam6At)
		{
			yield return null;
		}
		
		cam5.enabled = false;
		cam6.enabled = true;
		
		// Camera 6 brings Alphie from black back to the captured start color over 0.6 s.
		alphieTweenColor.from = Color.black;
		alphieTweenColor.to = alphieStartColor;
		alphieTweenColor.duration = 0.6f;
		alphieTweenColor.Play(true);

		while(Time.time - startTime<swapToCam7At)
		{
			yield return null;
		}
			
		cam6.enabled = false;
		cam7.enabled = true;

		while(Time.time - startTime<swapToCam8At)
		{
			yield return null;
		}
			
			
		
        animShark.gameObject.SetActive(false);
        
        cam7.enabled = false;
		cam8.enabled = true;

		while(Time.time - startTime<25f)
		{
			yield return null;
		}

        fadeToBlackTween.Play(true);
        // Waiting for the tween's duration means the callback runs only once the screen is black.
        yield return new WaitForSeconds(fadeToBlackTween.duration);
        foreach (var l in lightsTurnOffForOutro)
        {
            l.enabled = true;
        }

        if (action != null)
        {
            action();
        }

        cam8.enabled = false;
        outroObjects.SetActive(false);
    }
}
