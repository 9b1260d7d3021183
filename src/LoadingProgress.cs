using System.Collections.Generic;
using UnityEngine;
using FenvaVel.Extentions;

/// <summary>
/// Used for showing game is loading in some way...
/// </summary>
[AddComponentMenu("UI/Loading Progress")]
public class LoadingProgress : MonoBehaviour
{
    /// <summary>
    /// Whether the progress objects should be shown
    /// </summary>
    public bool ShowProgress;

    /// <summary>
    /// Current time for the progress object
    /// </summary>
    private float progressTime = 0;

    /// <summary>
    /// Time of last update
    /// </summary>
    private float lastUpdateTime = 0;

    /// <summary>
    /// Time of one cycle step
    /// </summary>
    public float CycleTime = 0.25f;

    /// <summary>
    /// Number of objects to cycle at a given time...
    /// </summary>
    public int CycleCount = 1;

    /// <summary>
    /// Objects we want to cycle between
    /// </summary>
    public List<GameObject> CycleObjects = new List<GameObject>();

    /// <summary>
    /// Cached cycle objects that should be shown...
    /// </summary>
    private readonly List<GameObject> cycleObjectsOn = new List<GameObject>();

    /// <summary>
    /// Current index
    /// </summary>
    private int currentIndex = -1;

    /// <summary>
    /// An object counts as shown only while it is in the current set and this component is enabled
    /// with ShowProgress on. Objects not in CycleObjects read false.
    /// </summary>
    public bool this[GameObject progressObj]
    {
        get
        {
            return cycleObjectsOn.Contains(progressObj) && enabled == true && ShowProgress == true;
        }
    }
    public bool this[Component progressComponent]
    {
        get { return this[progressComponent.gameObject]; }
    }


    // Use this for initialization
	private void Awake ()
    {
        // Make sure we start showing at least one...
        if(CycleObjects.Count > 0)
        {
            // Show only the first...
            cycleObjectsOn.Add(CycleObjects[0]);
        }
	}


    /// <summary>
    /// Each cycle object gets a LoadingProgressObj pointing back here; those objects switch
    /// themselves off whenever this indexer reads false for them.
    /// </summary>
    private void Start()
    {
        // Hook in each cycle object
        foreach(GameObject cycleObject in CycleObjects)
        {
            // Add component to cycle object
            LoadingProgressObj child = cycleObject.AddComponent<LoadingProgressObj>();

            // Set master
            child.Master = this;
        }
    }


    /// <summary>
    /// Backdating lastUpdateTime by one CycleTime makes the first Update after enabling add a full
    /// cycle, so stepping begins almost at once.
    /// </summary>
    private void OnEnable()
    {
        // Start cycling from the first one
        currentIndex = -1;

        // But be sure we time the first as a full cycle
        lastUpdateTime = Time.realtimeSinceStartup - CycleTime;
    }


    /// <summary>
    /// Uses unscaled time so it keeps cycling while the game is paused. Each step moves the
    /// window's end forward by one and shows up to CycleCount objects ending there, wrapping by
    /// modulo. With 4 objects and CycleCount 2, the steps show {0}, {0,1}, {1,2}, {2,3}, {3,0}.
    /// Every object is reactivated each step, and LoadingProgressObj hides the rest in LateUpdate.
    /// </summary>
    private void Update()
    {
        // Update the time
        progressTime += Time.realtimeSinceStartup - lastUpdateTime;

        // And the last updated time
        lastUpdateTime = Time.realtimeSinceStartup;

        // If we passed the cycle time
        if(progressTime > CycleTime)
        {
            // Decrement the cycle time
            progressTime -= CycleTime;

            // Wipe all the cycle objects to be displayed
            cycleObjectsOn.Clear();

            // If we have cycle objects
            if(CycleObjects.Count > 0)
            {
                // Increment the index
                currentIndex++;

                // Current index
                int toEnd = currentIndex;

                 // Basically, offset the current index by CycleCount - 1
                int fromStart = Mathf.Max(0, toEnd - CycleCount + 1);

                // Now include the next CycleCount items
                for(int i = fromStart; i <= toEnd; ++i)
                {
                    // Add the item at the given index from the range of indexes
                    cycleObjectsOn.Add(CycleObjects[i % CycleObjects.Count]);
                }
            }

            // Start all the objects...

            // Turn them all on
            foreach(GameObject cycleObject in CycleObjects)
            {
                // Turn it on
                cycleObject.SetActive(true);
            }
        }
    }
}
