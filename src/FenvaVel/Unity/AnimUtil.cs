/*
 * Null-checked helpers over Unity's legacy Animation component to query, play, freeze, fade out
 * and measure named clips. GameObject overloads look up the Animation component and forward to the
 * Animation overloads. The shorter Play overloads fill in a 0.33 cross-fade and speed 1 before
 * reaching the full overload. Failures are logged rather than thrown, and Play also reports them
 * to any completion callback as Invalid.
 */
using UnityEngine;

namespace FenvaVel.Unity
{
	public static class AnimUtil
	{
		/// <summary>
		/// In HoldFrame, Start and End move the clip to that point, while Current leaves the time
		/// where it is.
		/// </summary>
		public enum Frame
		{
			Start,
			Current,
			End
		}

		/// <summary>
		/// Start rewinds a clip that is not already enabled; Continue keeps its time.
		/// </summary>
		public enum PlayMode
		{
			Start,
			Continue
		}

		public enum WrapMode
		{
			Once,				// Default
			OnceAndForget,		// Once and discard
			Loop,				// Loop
			PingPong,			// Ping pong (forward/reverse)
		}

		/// <summary>
		/// Layer bounds and defaults for callers; of these, only DefaultCrossFade is read here, by
		/// the Play overloads.
		/// </summary>
		public const int LayerMin = 0;
		public const int LayerMax = 255;
		public const int LayerDefault = 0;
		public const float DefaultCrossFade = 0.33f;

		/// <summary>
		/// Returns false, after logging, when the object or its Animation component is missing.
		/// </summary>
		public static bool IsPlaying(GameObject gameObj, string animName)
		{
			bool isPlaying = false;
			if (gameObj != null)
			{
				Animation anim = gameObj.GetComponent<Animation>();
				if (anim != null)
				{
					isPlaying = IsPlaying(anim, animName);
				}
				else
				{
					Debug.Error("No animation component on GameObject '" + gameObj.name + "'!");
			   }
			}
			else
			{
				Debug.Error("Null GameObject!'");
			}
			return isPlaying;
		}

		public static bool IsPlaying(Animation animation, string animName)
		{
			bool isPlaying = false;
			if (animation != null)
			{
				isPlaying = animation.IsPlaying(animName);
			}
			else
			{
				Debug.Error("Null Animation component!'");
			}

			return isPlaying;
		}
		
		public static void Play(GameObject gameObj, string animName, PlayMode playMode, WrapMode wrapMode)
		{
			Play(gameObj, animName, playMode, wrapMode, null);
		}
		
		public static void Play(Animation animation, string animName, PlayMode playMode, WrapMode wrapMode)
		{
			Play(animation, animName, playMode, wrapMode, null);
		}
		
		public static void Play(GameObject gameObj, string animName, PlayMode playMode, WrapMode wrapMode, AnimCallback.CompleteHandler callback)
		{
			if (gameObj != null)
			{
				Animation animation = gameObj.GetComponent<Animation>();
				if (animation != null)
				{
					Play(animation, animName, playMode, wrapMode, callback);
				}
				else
				{
					// The callback still fires, with Invalid, so a listener waiting for completion
					// hears about the failure.
					Debug.Error("No Animation component on GameObject '" + gameObj.name + "'!");
	
					if (callback != null)
					{
						callback(animation, animName, AnimCallback.Complete.Invalid);
	      			}
			   }
			   
			}
			else
			{
				Debug.Error("Null GameObject!'");
				
				if (callback != null)
				{
					callback(null, animName, AnimCallback.Complete.Invalid);
				}
			}
		}

		public static void Play(Animation animation, string animName, PlayMode playMode, WrapMode wrapMode, AnimCallback.CompleteHandler callback)
		{
			Play(animation, animName, playMode, wrapMode, DefaultCrossFade, callback);
		}

		public static void Play(Animation animation, string animName, PlayMode playMode, WrapMode wrapMode, float crossFade, AnimCallback.CompleteHandler callback)
		{
			Play(animation, animName, playMode, wrapMode, crossFade, 1.0f, callback);
		}

		/// <summary>
		/// Checks the component, the name and the clip state, registers a completion listener, then
		/// sets speed, start time and wrap mode before playing. Each failure path logs and calls
		/// the callback with Invalid.
		/// </summary>
		public static void Play(Animation animation, string animName, PlayMode playMode, WrapMode wrapMode, float crossFade, float speed, AnimCallback.CompleteHandler callback)
		{
			if (animation != null)
			{
				if (animName != null)
				{
					AnimationState state = animation[animName];
					if (state != null)
					{
						if (callback != null)
						{
							// Each call that has a callback adds a new AnimCallback component,
							// registered before Play starts the clip.
							AnimCallback cb = animation.gameObject.AddComponent<AnimCallback>();
							cb.OnComplete(animation, animName, callback);
				   	}

						// Negative speeds clamp to zero, e.g. -2 becomes 0, which freezes the clip
						// instead of running it backwards.
						state.speed = Mathf.Max(speed, 0.0f);
						// A clip that is already enabled keeps its time even in Start mode, so
						// calling Play on a running clip does not rewind it.
						if (playMode == PlayMode.Start && state.enabled == false)
						{
							// Start at beginning
							state.time = 0.0f;
						}

						switch (wrapMode)
						{
							case WrapMode.Once :
								// Once maps to ClampForever, which holds the final pose;
								// OnceAndForget maps to Unity's Once.
								state.wrapMode = UnityEngine.WrapMode.ClampForever;
								break;
		 
							case WrapMode.OnceAndForget :
								state.wrapMode = UnityEngine.WrapMode.Once;
								break;

							case WrapMode.Loop :
								state.wrapMode = UnityEngine.WrapMode.Loop; 
								break;

							case WrapMode.PingPong :
								state.wrapMode = UnityEngine.WrapMode.PingPong; 
								break;
			
							// Reached only when a value outside the enum is cast in; it falls back
							// to the Once behaviour.
							default :
								Debug.Warning("Unhandle WrapMode '" + wrapMode + "'!");
								state.wrapMode = UnityEngine.WrapMode.ClampForever;
								break;
						}

						animation.Play(animName);
					}
					else
					{
						Debug.Error("Animation component for GameObject '" + animation.name + "' does not contain animation '" + animName + "'");

						if (callback != null)
						{
							callback(animation, animName, AnimCallback.Complete.Invalid);
						}
					}
				}
				else
				{
					Debug.Error("Null anim name!");
	
					if (callback != null)
					{
						callback(animation, animName, AnimCallback.Complete.Invalid);
					}
				}
			}
			else
			{
				Debug.Error("Null Animation component!");
				
				if (callback != null)
				{
					callback(animation, animName, AnimCallback.Complete.Invalid);
				}
			}
		}
		
		public static void HoldFrame(GameObject gameObj, string animName, Frame frame)
		{
			if (gameObj != null)
			{
				Animation animation = gameObj.GetComponent<Animation>();
				if (animation != null)
				{
					HoldFrame(animation, animName, frame);
				}
				else
				{
					Debug.Error("No animation component on object '" + gameObj.name + "'!");
				}
				
			}
			else
			{
				Debug.Error("Null GameObject!'");
			}
		}
		
		
		/// <summary>
		/// Freezes a clip by setting its speed to zero and then playing it, so it stays on the
		/// chosen frame; Frame.Current keeps the present time.
		/// </summary>
		public static void HoldFrame(Animation animation, string animName, Frame frame)
		{
			if (animation != null)
			{
				if (animName != null)
				{
					AnimationState state = animation[animName];
					if (state != null)
					{
						state.speed = 0.0f;
						
						switch (frame)
						{
							case Frame.Start :
								state.time = 0.0f;
								break;
								
							case Frame.End :
								// Setting time to length puts the clip on its last frame, e.g.
								// time 2.5 for a 2.5 second clip.
								state.time = state.length;
								break;
						}
	
						animation.Play(animName);
					}
					else
					{
						Debug.Error("Animation component for object '" + animation.name + "' does not contain animation '" + animName + "'");
					}
				}
				else
				{
					Debug.Error("Null anim name!");
				}
			}
			else
			{
				Debug.Error("Null Animation component!");
			}
		}

		/// <summary>
		/// With a zero stop time the fade step is at least 1, so states of weight up to 1 are
		/// disabled in a single call.
		/// </summary>
		public static float? StopLayer(Animation animation, int layer)
		{
			return StopLayer(animation, layer, 0.0f);
		}

		/// <summary>
		/// Fades every enabled state on the layer by deltaTime / stopTime per call, scaled by the
		/// state's speed above 1, so a held or slowed state still stops within stopTime; call once
		/// per frame until it returns 0 or null.
		/// </summary>
		public static float? StopLayer(Animation animation, int layer, float stopTime)
		{
			// Stays null when no enabled state is on the layer, or when the component is null;
			// becomes 0 when the only states found were switched off this call.
			float? timeToStop = null;
			if (animation != null)
			{
				float stepWeight = stopTime > 0.0f ? Time.deltaTime / stopTime : 1.0f;
				foreach (AnimationState state in animation)
				{
					if (state.enabled)
					{
						if (state.layer == layer)
						{
							// Example: deltaTime 0.02 and stopTime 0.5 give 0.04 per call at speed
							// 1 or below, so a weight of 1 fades in 25 calls.
							float fadeAmount = stepWeight * Mathf.Max(state.speed, 1.0f);
							if (state.weight > fadeAmount)
							{
								// Find time to end of anim if still playing so we know when all layers
								// are done and it's safe to set any AnimCallbacks for playing anims.

								if ((timeToStop == null) || ((state.weight * stopTime) > (float)timeToStop))
								{
									// Takes the largest remaining weight times stopTime, using the
									// weight before this call's fade; e.g. weight 0.6 and stopTime
									// 0.5 give 0.3.
									timeToStop = state.weight * stopTime;
								}

								state.weight -= fadeAmount;
							}
							else
							{
								if (timeToStop == null)
								{
									timeToStop = 0.0f;
								}

								state.enabled = false;
								state.weight = 0.0f;
							}
						}
					}
				}
			}
			else
			{
				Debug.Error("Null Animation component!");
			}

			return timeToStop;
		}

		/// <summary>
		/// Returns 0, after logging, when the object, component, name or clip is missing, so a
		/// result of 0 can also mean failure.
		/// </summary>
		public static float GetLength(GameObject gameObj, string animName)
		{
			float length = 0.0f;
			
			if (gameObj != null)
			{
				Animation animation = gameObj.GetComponent<Animation>();
				if (animation != null)
				{
					length = GetLength(animation, animName);
				}
				else
				{
					Debug.Error("No animation component on object '" + gameObj.name + "'!");
				}
			}
			else
			{
				Debug.Error("Null GameObject!'");
			}
			
			return length;				
		}

		public static float GetLength(Animation animation, string animName)
		{
			float length = 0.0f;
			if (animation != null)
			{
				if (animName != null)
				{
					AnimationState state = animation[animName];
					if (state != null)
					{
						length = state.length;
					}
					else
					{
						Debug.Error("Animation component for object '" + animation.name + "' does not contain animation '" + animName + "'");
					}
				}
				else
				{
					Debug.Error("Null anim name!");
				}
			}
			else
			{
				Debug.Error("Null Animation component!");
			}
			
			return length;
		}
	}
}
