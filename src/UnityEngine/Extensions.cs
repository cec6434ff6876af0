/*
 * Unity animation helpers that attach AnimationEvent callbacks to clips, either at a given time or
 * relative to a clip's end. A chainable AnimatorExtensions wrapper looks clips up by name in an
 * Animator's controller. CreateAnimationEvent builds every event and copies the one typed argument
 * that an AnimationEventParam names. OnInitializeComplete uses a Timer to invoke a callback and
 * then destroys that timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Extensions
	{
		/// <summary>
		/// Each Animator extension call builds a new AnimatorExtensions, which rebuilds the clip
		/// lookup. Keep the returned wrapper to chain more calls on the same lookup.
		/// </summary>
		public static AnimatorExtensions AddCompleteEvent(this Animator target, string animationName, string functionName, int offsetFrame = 0)
		{
			return new AnimatorExtensions(target).AddCompleteEvent(animationName, functionName, offsetFrame);
		}

		public static AnimatorExtensions AddCompleteEvent(this Animator target, string[] animationNames, string functionName)
		{
			return new AnimatorExtensions(target).AddCompleteEvent(animationNames, functionName);
		}
		
		public static AnimatorExtensions AddCompleteEvent(this Animator target, string[] animationNames, string[] functionNames)
		{
			return new AnimatorExtensions(target).AddCompleteEvent(animationNames, functionNames);
		}

		public static AnimatorExtensions OnInitializeComplete(this Animator target, AnimatorInitCallback callback)
		{
			return new AnimatorExtensions(target).OnInitializeComplete(callback);
		}

		/// <summary>
		/// Builds one event that fires time seconds into the clip. With a null param no argument
		/// field is set; otherwise only the field matching param.type is copied and the other typed
		/// fields are ignored.
		/// </summary>
		public static AnimationEvent CreateAnimationEvent(string functionName, float time, AnimationEventParam param = null)
		{
			AnimationEvent animEvent = new AnimationEvent();
			animEvent.functionName = functionName;
			animEvent.time = time;
			if ( param != null )
			{
				switch ( param.type )
				{
				case AnimationEventParamType.Float:
					animEvent.floatParameter = param.floatParam;
					break;

				case AnimationEventParamType.Int:
					animEvent.intParameter = param.intParam;
					break;

				case AnimationEventParamType.String:
					animEvent.stringParameter = param.stringParam;
					break;

				case AnimationEventParamType.Object:
					animEvent.objectReferenceParameter = param.objRefParam;
					break;
				}
			}
			return animEvent;
		}
		
		/// <summary>
		/// Each AddEvent overload wraps its argument in an AnimationEventParam of the matching
		/// type. The event is added to the clip itself, not to any one Animator.
		/// </summary>
		public static void AddEvent(this AnimationClip target, string functionName, float time)
		{
			target.AddEvent( CreateAnimationEvent(functionName, time) );
		}
		
		public static void AddEvent(this AnimationClip target, string functionName, float time, float functionParam)
		{
			AnimationEventParam param = new AnimationEventParam(AnimationEventParamType.Float);
			param.floatParam = functionParam;
			target.AddEvent( CreateAnimationEvent(functionName, time, param) );
		}
		
		public static void AddEvent(this AnimationClip target, string functionName, float time, int functionParam)
		{
			AnimationEventParam param = new AnimationEventParam(AnimationEventParamType.Int);
			param.intParam = functionParam;
			target.AddEvent( CreateAnimationEvent(functionName, time, param) );
		}
		
		public static void AddEvent(this AnimationClip target, string functionName, float time, string functionParam)
		{
			AnimationEventParam param = new AnimationEventParam(AnimationEventParamType.String);
			param.stringParam = functionParam;
			target.AddEvent( CreateAnimationEvent(functionName, time, param) );
		}
		
		public static void AddEvent(this AnimationClip target, string functionName, float time, Object functionParam)
		{
			AnimationEventParam param = new AnimationEventParam(AnimationEventParamType.Object);
			param.objRefParam = functionParam;
			target.AddEvent( CreateAnimationEvent(functionName, time, param) );
		}

		/// <summary>
		/// Wraps one Animator with a name-to-clip lookup taken once at construction. Clips added to
		/// the controller later are not in the lookup.
		/// </summary>
		public class AnimatorExtensions
		{
			internal Animator target;
			/// <summary>
			/// Keyed by clip name. If two clips share a name, the later clip in animationClips
			/// overwrites the earlier one.
			/// </summary>
			Dictionary<string, AnimationClip> animationClipsDic;

			AnimatorInitCallback initializedCallback;

			Timer initializedCheckTimer;

			public AnimatorExtensions(Animator target)
			{
				this.target = target;

				// Reads runtimeAnimatorController directly, so the Animator needs a controller
				// assigned before the wrapper is created.
				AnimationClip[] clips = target.runtimeAnimatorController.animationClips;
				animationClipsDic = new Dictionary<string, AnimationClip>();
				for ( int i = 0; i < clips.Length; i++ )
					animationClipsDic[clips[i].name] = clips[i];
			}

			/// <summary>
			/// Places functionName relative to the clip. A positive offsetFrame counts frames from
			/// the start, a negative one counts back from the end, and zero uses clip.length.
			/// Example at 30 fps with length 2.0 s: offsetFrame -6 gives 2.0 + (-6 / 30) = 1.8 s,
			/// and offsetFrame 15 gives 0.5 s. An unknown animationName throws
			/// KeyNotFoundException.
			/// </summary>
			public AnimatorExtensions AddCompleteEvent(string animationName, string functionName, int offsetFrame = 0)
			{
				AnimationClip clip = animationClipsDic[animationName];
				if ( offsetFrame > 0 )
					clip.AddEvent(functionName, (float)offsetFrame / clip.frameRate);
				else if ( offsetFrame < 0 )
					clip.AddEvent(functionName, clip.length + (float)offsetFrame / clip.frameRate);
				else
					clip.AddEvent(functionName, clip.length);
				return this;
			}

			/// <summary>
			/// Uses the same timing rule and passes a float argument to the called function. The
			/// int, string and Object overloads below differ only in the argument type.
			/// </summary>
			public AnimatorExtensions AddCompleteEvent(string animationName, string functionName, float functionParam, int offsetFrame)
			{
				AnimationClip clip = animationClipsDic[animationName];
				if ( offsetFrame > 0 )
					clip.AddEvent(functionName, (float)offsetFrame / clip.frameRate, functionParam);
				else if ( offsetFrame < 0 )
					clip.AddEvent(functionName, clip.length + (float)offsetFrame / clip.frameRate, functionParam);
				else
					clip.AddEvent(functionName, clip.length, functionParam);
				return this;
			}

			public AnimatorExtensions AddCompleteEvent(string animationName, string functionName, int functionParam, int offsetFrame)
			{
				AnimationClip clip = animationClipsDic[animationName];
				if ( offsetFrame > 0 )
					clip.AddEvent(functionName, (float)offsetFrame / clip.frameRate, functionParam);
				else if ( offsetFrame < 0 )
					clip.AddEvent(functionName, clip.length + (float)offsetFrame / clip.frameRate, functionParam);
				else
					clip.AddEvent(functionName, clip.length, functionParam);
				return this;
			}

			public AnimatorExtensions AddCompleteEvent(string animationName, string functionName, string functionParam, int offsetFrame)
			{
				AnimationClip clip = animationClipsDic[animationName];
				if ( offsetFrame > 0 )
					clip.AddEvent(functionName, (float)offsetFrame / clip.frameRate, functionParam);
				else if ( offsetFrame < 0 )
					clip.AddEvent(functionName, clip.length + (float)offsetFrame / clip.frameRate, functionParam);
				else
					clip.AddEvent(functionName, clip.length, functionParam);
				return this;
			}

			public AnimatorExtensions AddCompleteEvent(string animationName, string functionName, Object functionParam, int offsetFrame)
			{
				AnimationClip clip = animationClipsDic[animationName];
				if ( offsetFrame > 0 )
					clip.AddEvent(functionName, (float)offsetFrame / clip.frameRate, functionParam);
				else if ( offsetFrame < 0 )
					clip.AddEvent(functionName, clip.length + (float)offsetFrame / clip.frameRate, functionParam);
				else
					clip.AddEvent(functionName, clip.length, functionParam);
				return this;
			}
			
			/// <summary>
			/// Adds the same function at the end of each named clip. A name not in the controller
			/// throws at the lookup before the check runs; the check itself only skips a clip that
			/// Unity reports as destroyed.
			/// </summary>
			public AnimatorExtensions AddCompleteEvent(string[] animationNames, string functionName)
			{
				AnimationClip clip;
				foreach (string animationName in animationNames)
				{
					clip = animationClipsDic[animationName];
					if ( clip )
						clip.AddEvent(functionName, clip.length);
				}
				return this;
			}
			
			/// <summary>
			/// Pairs names by index, so functionNames needs at least as many entries as
			/// animationNames. Extra function names are ignored.
			/// </summary>
			public AnimatorExtensions AddCompleteEvent(string[] animationNames, string[] functionNames)
			{
				AnimationClip clip;
				for ( int i = 0; i < animationNames.Length; i++ )
				{
					clip = animationClipsDic[animationNames[i]];
					if ( clip )
						clip.AddEvent(functionNames[i], clip.length);
				}
				return this;
			}
			
			/// <summary>
			/// Replaces any earlier callback, and stops and destroys any earlier check timer before
			/// creating the new one. Each wrapper therefore has at most one timer calling
			/// checkInitComplete.
			/// </summary>
			public AnimatorExtensions OnInitializeComplete(AnimatorInitCallback callback)
			{
				initializedCallback = callback;
				if ( initializedCheckTimer != null )
				{
					initializedCheckTimer.Stop();
					UnityEngine.Object.Destroy( initializedCheckTimer );
				}
				initializedCheckTimer = Timer.CreateTimer(0.1f, checkInitComplete, true, string.Empty);
				return this;
			}

			/// <summary>
			/// Invokes the stored callback, then stops and destroys the timer so the callback fires
			/// once. While the callback is null, each call does nothing and the timer is kept.
			/// </summary>
			void checkInitComplete()
			{
				if ( initializedCallback != null )
				{
					initializedCallback();
					initializedCheckTimer.Stop();
					UnityEngine.Object.Destroy( initializedCheckTimer );
				}
			}
		}

		public delegate void AnimatorInitCallback();

		public enum AnimationEventParamType
		{
			Float,
			Int,
			String,
			Object,
		}
		
		/// <summary>
		/// Carries one argument for CreateAnimationEvent. Only the field named by type is read, so
		/// the other fields can stay at their defaults.
		/// </summary>
		public class AnimationEventParam
		{
			public AnimationEventParamType type;
			public int intParam;
			public float floatParam;
			public string stringParam;
			public Object objRefParam;
			
			public AnimationEventParam(AnimationEventParamType type)
			{
				this.type = type;
			}
		}
	}
}
