/*
 * Tutorial lessons, each carrying an image name and a localization text key as attributes. Every
 * text key is "IGHC_" followed by the member name.
 */
using UnityEngine;

namespace Squid
{
	namespace Tutorial
	{
		/// <summary>
		/// Values are implicit, so inserting a member shifts the number of every member after it.
		/// </summary>
		public enum Lesson { 
			[DisplayImage("Motive")] [DisplayText("IGHC_W0L1_Motivation")] W0L1_Motivation,
			[DisplayImage("HowToSwim")] [DisplayText("IGHC_W0L1_HowToSwim")] W0L1_HowToSwim,
			[DisplayImage("Growth")] [DisplayText("IGHC_W0L1_Growth")] W0L1_Growth,
			[DisplayImage("Hypno")] [DisplayText("IGHC_W0L1_Hypno")] W0L1_Hypno,
			[DisplayImage("Inking")] [DisplayText("IGHC_W0L1_Inking")] W0L1_Inking,
			[DisplayImage("Dashing")] [DisplayText("IGHC_W1L4_Dashing")] W1L4_Dashing,
			[DisplayImage("CamoFish")] [DisplayText("IGHC_W2L2_CamoFish")] W2L2_CamoFish,
			[DisplayImage("CamoPred")] [DisplayText("IGHC_W2L2_CamoPredator")] W2L2_CamoPredator,
			[DisplayImage("Trapping")] [DisplayText("IGHC_W2L4_Trapping")] W2L4_Trapping,
			[DisplayImage("Smashing")] [DisplayText("IGHC_W2L6_Smashing")] W2L6_Smashing,
			[DisplayImage("enemy_Tutorial")] [DisplayText("IGHC_W1L4_Danger")] W1L4_Danger,
			[DisplayImage("Tutorial_EggRegen")] [DisplayText("IGHC_W0L1_EggRegen")] W0L1_EggRegen,
			/// <summary>
			/// Shares the Inking image with W0L1_Inking but has its own text key.
			/// </summary>
			[DisplayImage("Inking")] [DisplayText("IGHC_W3L3_TorpedoRay")] W3L3_TorpedoRay
		}
	}
}
