using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script is to be used only for in-development purposes.
/// It allows you to select which values on Dashi's stats you would like to adjust and it does so with buttons and such.
/// Both the value that you want to modify and the increment that you would like to modify it by can be adjusted.
/// Note that completely changing the advanced parameters, such as using a lerp rather than something linear on speed acceleration,
/// is not something that is desired by this script, but pretty much anything else will work.
/// Note that this script should always be disabled when the product is shipped, so that it won't clutter up the space.
/// </summary>
public class AdjustSquidStats : MonoBehaviour {
    //This just contains a name for the stat, functions for adjusting the value and indexing it, and asks for them.
    public class DashiStat {
        //Takes in a float value, sets a starting using said float
        public delegate void Incrementer(float _val);
        //will retrieve the current value
        public delegate float Getter();
        //Takes a float value, and sets it to the current thingy majig
        public delegate void Setter(float _val);
        public string name;
        public Incrementer incrementer;
        public Getter getter;
        public Setter setter;

        /// <summary>
        /// The incrementer, getter and setter all act on the same stat field; Save and Load rely on
        /// getter and setter matching.
        /// </summary>
        public DashiStat(string _name, Incrementer _incrementer, Getter _getter, Setter _setter)
        {
            name = _name;
            incrementer = _incrementer;
            getter = _getter;
            setter = _setter;
        }

        //prints one set of buttons and a display value with increment values.
        public void ShowButton(float _yPos, float _value)
        {
            // "-" passes the negated step, so one incrementer serves both buttons.
            if (GUI.Button(new Rect(0 + 100, _yPos, 32, 32), "-"))
            {
                incrementer(-1*_value);
            }
            if (GUI.Button(new Rect(0 + 400, _yPos, 32, 32), "+"))
            {
                incrementer(_value);
            }
            // The label reads the live value each OnGUI call, so external changes show
            // immediately.
            GUI.Box(new Rect(0 + 100 + 40, _yPos, 250, 32), name + ": " + getter());
        }
    }

    #region Public/Private Values
    //Enable/disable this script if you get a build alert or some-such. Only use it in debug builds only!
    bool enableInGame = false;
    //What state of tweaking are you in?
    public enum GuiState
    {
        Movement,
        Dashing,
        Swiping,
        ScreenSpace,
        Hypno,
        Currents
    }

    //Button coordinates, etc...
    float yPos = 100.0f;
    /// <summary>
    /// Vertical spacing between stat rows; DrawGUIState advances yPos by this per row.
    /// </summary>
    float yInc = 48.0f;
    //Probably should put labels in for these, but they should be standard enough that it's unlikely to confuse.
    //increment is the amount that one "step" on the threshold button is, so if you see "+ speed = 10 -" then
    //that means if you press the "-" it'll roll back to "+ speed = 00" and if you keep pressing it it'll roll to 99...etc
    //whereas holding down the "+" will increase it by 10, of course. I wanted a much larger increment for some values in other cases.
    float increment = 1.0f;
    /// <summary>
    /// Increment only moves by factors of ten, so from 1 it steps through 0.1 and 0.01 down to this
    /// floor.
    /// </summary>
    float minInc = 0.01f;
    /// <summary>
    /// Upper cap for the same stepping: 1, 10, 100.
    /// </summary>
    float maxInc = 100.0f;
    //Script that we're specifically referring to. Note that there isn't really any need to update this, because Dashi's Stat object
    //doesn't change from...well, ever. 
    DashiSquid stats;
    /// <summary>
    /// Each list backs one GuiState tab; Currents has no list and uses DrawForceballGUI instead.
    /// </summary>
    List<DashiStat> movementStats = new List<DashiStat>();
    List<DashiStat> dashStats = new List<DashiStat>();
    List<DashiStat> swipeStats = new List<DashiStat>();
    List<DashiStat> screenStats = new List<DashiStat>();
    List<DashiStat> hypnoStats = new List<DashiStat>();

    //set the state to default nothing...we default to movement as we will be spending the most time there.
    GuiState state;
    #endregion
    //These are used for figuring out whether we're going to show the GUI.
    bool show;



    //For the currents
    ForceBall[] currents;
    float force;
	/// <summary>
	/// Nothing is set up unless enableInGame is true, so stats and the lists stay empty otherwise.
	/// </summary>
	void Awake () {
        //only kick into gear if we've got a reason to
        if (enableInGame)
        {
            //find dashi and set it to stats
            stats = FunGame.player.GetComponent<DashiSquid>();
            //we make a big ole' list of stats. They REALLY don't change from game to game, so we're not having to worry
            //about the fact that this is being made in awake (though it should work fine on Start, better safe than sorry)
            #region Movement
            movementStats.Add(new DashiStat("Size One Speed", delegate(float x){ stats.TOP_SIZE1_SPEED += x;},
                                                              delegate() {return stats.TOP_SIZE1_SPEED;},
                                                              delegate(float x) {stats.TOP_SIZE1_SPEED = x;} ));
            // Each entry's name is also its PlayerPrefs key, so renaming a label orphans any saved
            // value.
            movementStats.Add(new DashiStat("Size Two Speed", delegate (float x) { stats.TOP_SIZE2_SPEED += x; },
                                                              delegate() { return stats.TOP_SIZE2_SPEED; },
                                                              delegate (float x) { stats.TOP_SIZE2_SPEED = x; }));
            movementStats.Add(new DashiStat("Size Three Speed", delegate (float x) { stats.TOP_SIZE3_SPEED += x; },
                                                              delegate() { return stats.TOP_SIZE3_SPEED; },
                                                              delegate (float x) { stats.TOP_SIZE3_SPEED = x; }));
            movementStats.Add(new DashiStat("Degrees Per Second", delegate (float x) { stats.DEGREES_PER_SECOND += x; },
                                                              delegate() { return stats.DEGREES_PER_SECOND; },
                                                              delegate (float x) { stats.DEGREES_PER_SECOND = x; }));
            movementStats.Add(new DashiStat("Acceleration", delegate (float x) { stats.NORMAL_ACCEL += x; },
                                                              delegate() { return stats.NORMAL_ACCEL; },
                                                              delegate (float x) { stats.NORMAL_ACCEL = x; }));
            movementStats.Add(new DashiStat("Deceleration", delegate (float x) { stats.NORMAL_DECEL += x; },
                                                              delegate() { return stats.NORMAL_DECEL; },
                                                              delegate (float x) { stats.NORMAL_DECEL = x; }));
            movementStats.Add(new DashiStat("Turning Deceleration", 
                                                              delegate (float x) { stats.CORNER_SLOW += x; },
                                                              delegate() { return stats.CORNER_SLOW; },
                                                              delegate (float x) { stats.CORNER_SLOW = x; }));
            movementStats.Add(new DashiStat("Turning Decel Threshold",
                                                              delegate (float x) { stats.CORNER_SLOW_DEGREE_THRESHOLD += x; },
                                                              delegate() { return stats.CORNER_SLOW_DEGREE_THRESHOLD; },
                                                              delegate (float x) { stats.CORNER_SLOW_DEGREE_THRESHOLD = x; }));
            #endregion
            #region Dashing
            // Dash values are kept apart from plain movement so each tab stays short enough to fit
            // on screen.
            dashStats.Add(new DashiStat("Size One Dash Speed", delegate(float x) { stats.TOP_SIZE1_DASH_SPEED += x; },
                                                              delegate() { return stats.TOP_SIZE1_DASH_SPEED; },
                                                              delegate(float x) { stats.TOP_SIZE1_DASH_SPEED = x; }));
            dashStats.Add(new DashiStat("Size Two Dash Speed", delegate (float x) { stats.TOP_SIZE2_DASH_SPEED += x; },
                                                              delegate() { return stats.TOP_SIZE2_DASH_SPEED; },
                                                              delegate (float x) { stats.TOP_SIZE2_DASH_SPEED = x; }));
            dashStats.Add(new DashiStat("Size Three Dash Speed", delegate (float x) { stats.TOP_SIZE3_DASH_SPEED += x; },
                                                              delegate() { return stats.TOP_SIZE3_DASH_SPEED; },
                                                              delegate (float x) { stats.TOP_SIZE3_DASH_SPEED = x; }));
            dashStats.Add(new DashiStat("Dash Acceleration", delegate (float x) { stats.DASH_ACCEL += x; },
                                                              delegate() { return stats.DASH_ACCEL; },
                                                              delegate (float x) { stats.DASH_ACCEL = x; }));
            dashStats.Add(new DashiStat("Dash Degrees Per Second", delegate (float x) { stats.DASH_DEGREES_PER_SECOND += x; },
                                                              delegate() { return stats.DASH_DEGREES_PER_SECOND; },
                                                              delegate (float x) { stats.DASH_DEGREES_PER_SECOND = x; }));
            dashStats.Add(new DashiStat("Post Dash Deceleration",
                                                              delegate (float x) { stats.POST_DASH_DECELERATE += x; },
                                                              delegate() { return stats.POST_DASH_DECELERATE; },
                                                              delegate (float x) { stats.POST_DASH_DECELERATE = x; }));
            dashStats.Add(new DashiStat("Min No Stop Duration",
                                                              delegate (float x) { stats.MIN_DASH_NOSTOP_DURATION += x; },
                                                              delegate() { return stats.MIN_DASH_NOSTOP_DURATION; },
                                                              delegate (float x) { stats.MIN_DASH_NOSTOP_DURATION = x; }));
            dashStats.Add(new DashiStat("Min Dash Duration",
                                                              delegate (float x) { stats.MIN_DASH_DURATION += x; },
                                                              delegate() { return stats.MIN_DASH_DURATION; },
                                                              delegate (float x) { stats.MIN_DASH_DURATION = x; }));
            dashStats.Add(new DashiStat("Overspeed Decelerate",
                                                              delegate (float x) { stats.OVERSPEED_DECELERATE += x; },
                                                              delegate() { return stats.OVERSPEED_DECELERATE; },
                                                              delegate (float x) { stats.OVERSPEED_DECELERATE = x; }));
            #endregion
            #region Swiping
            // Swipe timing and thresholds; all entries here still write straight to the DashiSquid
            // fields.
            swipeStats.Add(new DashiStat("Min Detect Time", delegate(float x) { stats.MIN_SWIPE_DETECT_TIME += x; },
                                                              delegate() { return stats.MIN_SWIPE_DETECT_TIME; },
                                                              delegate(float x) { stats.MIN_SWIPE_DETECT_TIME = x; }));
            swipeStats.Add(new DashiStat("Cancel Time", delegate (float x) { stats.SWIPE_CANCEL_TIME += x; },
                                                              delegate (){ return stats.SWIPE_CANCEL_TIME; },
                                                              delegate (float x) { stats.SWIPE_CANCEL_TIME = x; }));
            swipeStats.Add(new DashiStat("Stop Swipe Screen Frac", delegate (float x) { stats.STOP_SWIPE_SCREEN_FRAC += x; },
                                                              delegate () { return stats.STOP_SWIPE_SCREEN_FRAC; },
                                                              delegate (float x) { stats.STOP_SWIPE_SCREEN_FRAC = x; }));
            swipeStats.Add(new DashiStat("Max Speed To Allow Swipe", delegate (float x) { stats.MAX_SPEED_TO_CAUSE_SWIPE_LIMIT += x; },
                                                              delegate () { return stats.MAX_SPEED_TO_CAUSE_SWIPE_LIMIT; },
                                                              delegate (float x) { stats.MAX_SPEED_TO_CAUSE_SWIPE_LIMIT = x; }));
            swipeStats.Add(new DashiStat("Max Angle To Cancel Swipe", delegate (float x) { stats.MAX_ANGLE_TO_CANCEL_SWIPE_IF_FAST += x; },
                                                              delegate () { return stats.MAX_ANGLE_TO_CANCEL_SWIPE_IF_FAST; },
                                                              delegate (float x) { stats.MAX_ANGLE_TO_CANCEL_SWIPE_IF_FAST = x; }));
            swipeStats.Add(new DashiStat("Swipe Speed", delegate (float x) { stats.SWIPE_SPEED += x; },
                                                              delegate () { return stats.SWIPE_SPEED; },
                                                              delegate (float x) { stats.SWIPE_SPEED = x; }));
#endregion
#region Hypno
            // Hypno entries follow the same name-as-key rule as every other list.
            hypnoStats.Add(new DashiStat("Hypno Trigger Time", delegate(float x) { stats.HYPNO_TRIGGER_TIME += x; },
                                                              delegate() { return stats.HYPNO_TRIGGER_TIME; },
                                                              delegate(float x) { stats.HYPNO_TRIGGER_TIME = x; }));
            hypnoStats.Add(new DashiStat("Hypno Cancel Time", delegate (float x) { stats.HYPNO_CANCEL_TIME += x; },
                                                              delegate () { return stats.HYPNO_CANCEL_TIME; },
                                                              delegate (float x) { stats.HYPNO_CANCEL_TIME = x; }));
            hypnoStats.Add(new DashiStat("Hypno Duration", delegate (float x) { stats.HYPNO_DURATION += x; },
                                                              delegate () { return stats.HYPNO_DURATION; },
                                                              delegate (float x) { stats.HYPNO_DURATION = x; }));
            hypnoStats.Add(new DashiStat("Hypno Fade Time", delegate (float x) { stats.HYPNO_FADE_TIME += x; },
                                                              delegate () { return stats.HYPNO_FADE_TIME; },
                                                              delegate (float x) { stats.HYPNO_FADE_TIME = x; }));
            hypnoStats.Add(new DashiStat("Hypno Screen Fraction", delegate (float x) { stats.HYPNO_ZONE_SCREEN_FRAC += x; },
                                                              delegate () { return stats.HYPNO_ZONE_SCREEN_FRAC; },
                                                              delegate (float x) { stats.HYPNO_ZONE_SCREEN_FRAC = x; }));
#endregion
#region Screen
            // Screen fractions share the ScreenSpace tab.
            screenStats.Add(new DashiStat("Min Move Screen Frac", delegate(float x) { stats.STOP_ZONE_SCREEN_FRAC += x; },
                                                              delegate() { return stats.STOP_ZONE_SCREEN_FRAC; },
                                                              delegate(float x) { stats.STOP_ZONE_SCREEN_FRAC = x; }));
            screenStats.Add(new DashiStat("Max Move Screen Frac", delegate (float x) { stats.MAX_SPEED_SCREEN_FRAC += x; },
                                                              delegate() { return stats.MAX_SPEED_SCREEN_FRAC; },
                                                              delegate (float x) { stats.MAX_SPEED_SCREEN_FRAC = x; }));
#endregion
            //grab the forceballs for adjustment.
            currents = (ForceBall[])FindObjectsOfType(typeof(ForceBall));
            // The panel's force starts from the first ForceBall found, or 5 when the scene has
            // none.
            force = (currents.Length > 0) ? currents[0].Force : 5f;

        }
	}
	void Update () {
        if (enableInGame && Input.touchCount == 3)
        {
        }
	}
    void DrawMainGUI()
    {
        //the categories we can press.
        if (GUI.Button(new Rect(0 + 64, 32, 128, 32), "Movement"))
        {
            state = GuiState.Movement;
        }
        if (GUI.Button(new Rect(0 + 208, 32, 128, 32), "Dashing"))
        {
            state = GuiState.Dashing;
        }
        if (GUI.Button(new Rect(0 + 352, 32, 128, 32), "Swiping"))
        {
            state = GuiState.Swiping;
        }
        if (GUI.Button(new Rect(0 + 496, 32, 128, 32), "Hypno"))
        {
            state = GuiState.Hypno;
        }
        if (GUI.Button(new Rect(0 + 640, 32, 128, 32), "Screen Space"))
        {
            state = GuiState.ScreenSpace;
        }
        if (GUI.Button(new Rect(0 + 784, 32, 128, 32), "Currents"))
        {
            state = GuiState.Currents;
        }
        //Close GUI
        if (GUI.Button(new Rect(0 + 0, Screen.height - 32, 32, 32), "X"))
        {
            show = false;
        }
        //Adjust Increment
        if (GUI.Button(new Rect(0 + 48, Screen.height - 32, 32, 32), "-"))
        {
            // Divides by 10 only while above minInc, so repeated presses stop at 0.01 rather than
            // going to zero.
            increment /= (increment > minInc)? 10:1;
        }
        if (GUI.Button(new Rect(0 + 348, Screen.height - 32, 32, 32), "+"))
        {
            // Same rule upward: multiplying stops once increment reaches maxInc.
            increment *= (increment < maxInc)? 10:1;
        }
        GUI.Box(new Rect(0 + 88, Screen.height - 32, 250, 32), "Increment value: " + increment);

        //reset squid
        if (GUI.Button(new Rect(Screen.width - 0 - 560, Screen.height - 32, 128, 32), "Reset Squid"))
        {
            // Falls back to the world origin when no object is tagged PlayerStart.
            GameObject playerStart = GameObject.FindGameObjectWithTag("PlayerStart");
            // Moves this panel's own GameObject, so it only resets the squid when attached to the
            // squid.
            gameObject.transform.position = (playerStart) ? playerStart.transform.position : Vector3.zero;
        }
        //Load, save and delete
        if (GUI.Button(new Rect(Screen.width - 0 - 416, Screen.height - 32, 128, 32), "Load"))
        {
            Load();
        }
        if (GUI.Button(new Rect(Screen.width - 0 - 272, Screen.height - 32, 128, 32), "Save"))
        {
            Save();
        }
        if (GUI.Button(new Rect(Screen.width - 0 - 128, Screen.height - 32, 128, 32), "Delete"))
        {
            Delete();
        }
    }
    /// <summary>
    /// yPos is advanced per row and never reset here, so the caller must restore it before each
    /// draw.
    /// </summary>
    void DrawGUIState(List<DashiStat> stats)
    {
        foreach (DashiStat stat in stats)
        {
            stat.ShowButton(yPos, increment);
            yPos += yInc;
        }
    }
    void DrawForceballGUI()
    {
        if (GUI.Button(new Rect(0 + 100, yPos, 32, 32), "-"))
        {
            // Only changes the displayed value; currents are not touched until Set Force is
            // pressed.
            force -= increment;
        }
        if (GUI.Button(new Rect(0 + 400, yPos, 32, 32), "+"))
        {
            force += increment;
        }
        GUI.Box(new Rect(0 + 100 + 40, yPos, 250, 32), "Force: " + force);
        yPos += yInc;
        if (GUI.Button(new Rect(0 + 100, yPos, 128, 32), "Set Force"))
        {
            // Applies one shared force to every ForceBall found in Awake; ones spawned later are
            // not included.
            foreach (ForceBall current in currents)
            {
                current.Force = force;
            }
        }
    }
    #region PlayerPrefs Nonsense
    //This section is literally just used for saving, deleting, and retrieving via PlayerPrefs
    void Save()
    {
        // Only these five lists are saved, so the Currents force is never persisted.
        SaveHelper(movementStats);
        SaveHelper(dashStats);
        SaveHelper(swipeStats);
        SaveHelper(screenStats);
        SaveHelper(hypnoStats);
    }

    void SaveHelper(List<DashiStat> stats)
    {
        foreach (DashiStat stat in stats)
        {
            // Keys are the display names, shared across every list in one PlayerPrefs namespace.
            PlayerPrefs.SetFloat(stat.name, stat.getter());
        }
    }

    void Load()
    {
        LoadHelper(movementStats);
        LoadHelper(dashStats);
        LoadHelper(swipeStats);
        LoadHelper(screenStats);
        LoadHelper(hypnoStats);
    }

    void LoadHelper(List<DashiStat> stats)
    {
        foreach (DashiStat stat in stats)
        {
            // The current value is the default, so a stat with no saved key keeps what it has.
            stat.setter(PlayerPrefs.GetFloat(stat.name, stat.getter()));
        }
    }

    void Delete()
    {
        DeleteHelper(movementStats);
        DeleteHelper(dashStats);
        DeleteHelper(swipeStats);
        DeleteHelper(screenStats);
        DeleteHelper(hypnoStats);
    }

    void DeleteHelper(List<DashiStat> stats)
    {
        foreach (DashiStat stat in stats)
        {
            // Removes only the saved keys; values already applied in play stay as they are.
            PlayerPrefs.DeleteKey(stat.name);
        }
    }
#endregion

}
