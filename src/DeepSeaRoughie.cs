/*
 * Turns the Appearance throb effect on in Hyde mode and off in Jekyll mode, through a monitor
 * created when the handler wakes; a null mode leaves it unchanged.
 */
using FenvaVel.Unity;
using UnityEngine;

[AddComponentMenu("Creatures/DeepSeaRoughie")]
public class DeepSeaRoughie : JekyllAndHydeHandler
{
	private GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer> appearance;

	public override void JekyllAndHydeAwake(JekyllAndHyde jekyllAndHyde)
	{
		base.JekyllAndHydeAwake(jekyllAndHyde);
		
		appearance = new GameObjUtil.TreeComponentMonitor<Appearance, SkinnedMeshRenderer>(this);
	}

	public override void OnNewMode(Squid.JekyllAndHyde.Mode? newMode)
	{
		base.OnNewMode(newMode);
		
		if(newMode != null)
		{
			switch(newMode.Value)
			{
				case Squid.JekyllAndHyde.Mode.Jekyll: {
					if(appearance.Get() != null)
					{
						appearance.Get().ThrobEffect	= false;
					}
				} break;
				case Squid.JekyllAndHyde.Mode.Hyde: {
					if(appearance.Get() != null)
					{
						appearance.Get().ThrobEffect	= true;
					}
				} break;
			}
		}
	}
}
