using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5F;
 	
	private float accum 	= 0; // FPS accumulated over the interval
	private int frames 		= 0; // Frames drawn over the interval
	private float timeleft; 	// Left time for current interval
	
	private SpriteText myText;

	public static HUDFPS instance = null;
	
	private float accumFramesForAvg = 0;
	private float totalFramesToAvg = 0;
	
	void Start()
	{
		if (instance) 
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
	   timeleft 			= updateInterval;
	   myText 				= GetComponent<SpriteText>();  	
	}
	
	public float StopAndGetAverage()
	{
		// With no completed intervals this is 0/0, which gives NaN.
		float fVal = accumFramesForAvg / totalFramesToAvg;
		accumFramesForAvg = 0;
		totalFramesToAvg = 0;
		return fVal;
	}
	
	void Update()
	{
	    // Scaled time: while timeScale is 0 the interval never ends and the text is not updated.
	    timeleft -= Time.deltaTime;
	    // Sums per-frame rates; dividing by frames gives the mean. For example, 25 frames of 0.02s
	    // sum to 1250, a mean of 50.
	    accum += 1f / Time.unscaledDeltaTime;
	    ++frames;
	    
	    // Interval ended - update GUI text and start new interval
	    if (timeleft <= 0.0)
	    {
	        // display two fractional digits (f2 format)
	        float fps = accum/frames;
	        
	        myText.Text = System.String.Format("{0:F2}",fps);
	        
	        // Truncated to a whole number before it is added to the average.
	        accumFramesForAvg += (int)fps;
		    totalFramesToAvg++;

	        timeleft = updateInterval;
	        accum = 0.0F;
	        frames = 0;
	    }
	}
}
