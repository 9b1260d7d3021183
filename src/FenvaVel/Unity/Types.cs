using System;
using UnityEngine;
using FenvaVel;

namespace FenvaVel.Unity
{
	public static class Types
	{
		/// <summary>
		/// Inherit from EnumSavedAsString to allow an Enum to show up in the Inspector and Editor in Unity.
		/// </summary>
		/// <example>
		/// [Serializable]
		/// public class MeshColliderCookingOptionsSavedAsString : EnumSavedAsString<MeshColliderCookingOptions>
		/// {
		///     public MeshColliderCookingOptionsSavedAsString() : base() {}
		///     public MeshColliderCookingOptionsSavedAsString(MeshColliderCookingOptions value)
		///     : base(value) {}
		/// }
		/// </example>
		/// <example>
		/// // Usage to set a Blah enum to a Blah.Foo value:
		/// enum.Value = Blah.Foo;
		/// </example>
		/// <example>
		/// // Usage to determine if an Enum is in an error state.
		/// // (If the ParseStr() function is unable to bind
		/// // enum.str to a value.)
		/// if (myEnum.IsError) {...};
		/// </example>
		[Serializable]
		public class EnumSavedAsString<T>
			where T : struct
		{
			/// <summary>
			/// Only str is marked for serialization. The parsed value is rebuilt lazily from str
			/// after loading.
			/// </summary>
			[SerializeField]
			string str;
			T? value;
			
			public EnumSavedAsString()
			{
				Debug.Assert(typeof(T).IsEnum,
					() => "Type '" + typeof(T).FullName + "' is not an enumeration!");
				value = null;
			}
			
			public EnumSavedAsString(T value)
			{
				Debug.Assert(typeof(T).IsEnum,
					() => "Type '" + typeof(T).FullName + "' is not an enumeration!");
				Value = value;
			}
			
			public string Str
			{
				get
				{
					return str;	
				}
			}
			
			/// <summary>
			/// An empty or unparsable str returns default(T), the enum's zero value. Use IsError to
			/// tell this apart from a real value.
			/// </summary>
			public T Value
			{
				get
				{
					// While parsing keeps failing, it is retried on every read.
					if (!value.HasValue)
					{
						ParseStr();		
					}
					
					if (value.HasValue) {
						return value.Value;	
					}
					
					// We have an error 
					return default(T);
				}
				
				set
				{
					this.value = value;
					// Stores the enum name, e.g. value Foo saves "Foo", which ParseStr reads back.
					str = (this.value.HasValue)? this.value.ToString() : string.Empty;
				}
			}
			
			public bool IsError
			{
				get
				{
					if (!value.HasValue)
					{
						ParseStr();
					}
					return !value.HasValue;
				}
			}
			
			public override string ToString()
			{
				if (IsError)
				{
					return string.Format("Error({0})", str);	
				}
				return value.ToString();
			}
			
			private void ParseStr()
			{
				try
				{
					// Enum.Parse throws on null, empty or unknown names, and each of these becomes
					// the error state. It also accepts a numeric string such as "3".
					value = (T)Enum.Parse(typeof(T), str);
				}
				catch (System.Exception)
				{
					value = null;
				}
			}
		}
		
		/// <summary>
		/// FenvaVel-compatible Nullable class for use with the Editor & gamedata.
		/// </summary>
		[Serializable]
		public class Nullable<T>
			where T : struct
		{
			/// <summary>
			/// Public serialized fields let the Inspector edit both the flag and the value, which
			/// System.Nullable does not allow.
			/// </summary>
			[SerializeField]
			public bool hasValue = false;
			[SerializeField]
			public T value = default(T);

			/// <summary>
			/// Constructs an empty nullable.
			/// </summary>
			public Nullable()
			{
				hasValue = false;
				value = default(T);
			}

			/// <summary>
			/// Constructs a valid value.
			/// </summary>
			/// <param name="value">
			/// A <see cref="T"/>
			/// </param>
			public Nullable(T value)
			{
				hasValue = true;
				this.value = value;
			}

			/// <summary>
			/// Constructs a nullable value with the input nullable value.
			/// </summary>
			public Nullable(System.Nullable<T> value)
			{
				// Assignment inside the condition copies the input's state. When it is empty,
				// value keeps its field default of default(T).
				if (hasValue = value.HasValue)
				{
					this.value = value.Value;
				}
			}

			/// <summary>
			/// Force this value to an empty (null) state.
			/// </summary>
			public void Reset()
			{
				// Only the flag is cleared. The old value stays in the field and is still
				// serialized, though Value will now throw.
				hasValue = false;
			}

			/// <summary>
			/// Force this value to contain the input value.
			/// </summary>
			public void Reset(T value)
			{
				hasValue = true;
				this.value = value;
			}

			/// <summary>
			/// Tests if the structure contains a valid value.
			/// </summary>
			public bool HasValue
			{
				get
				{
					return hasValue;
				}
			}

			public T Value
			{
				get
				{
					if (hasValue)
					{
						return value;
					}
					// Same exception type System.Nullable<T>.Value throws when empty.
					throw new System.InvalidOperationException("Nullable object must have a value!");
				}
			}

			/// <summary>
			/// Returns a human-readable string instead of the default struct name.
			/// </summary>
			public override string ToString()
			{
				return (hasValue) ? value.ToString() : "Null";
			}

			public static implicit operator System.Nullable<T>(Nullable<T> value)
			{
				// A null reference converts to an empty System.Nullable instead of throwing.
				if (value == null || !value.HasValue)
				{
					return new System.Nullable<T>();
				}
				return new System.Nullable<T>(value.Value);
			}

			public static implicit operator Nullable<T>(T value)
			{
				return new Nullable<T>(value);
			}

			public static implicit operator Nullable<T>(System.Nullable<T> value)
			{
				return new Nullable<T>(value);
			}
		}

		/// <summary>
		/// Nullable integer for use with the editor.
		/// </summary>
		[Serializable]
		public class NullableInt : Nullable<int>
		{
			public NullableInt()
			{
			}

			public NullableInt(int value)
				: base(value)
			{
			}

			public NullableInt(System.Nullable<int> value)
				: base(value)
			{
			}

			public static implicit operator NullableInt(System.Nullable<int> value)
			{
				return new NullableInt(value);
			}

			public static NullableInt operator *(NullableInt ni, int val)
			{
				// An empty operand gives an empty result. Example: 3 * 4 gives NullableInt(12).
				return new NullableInt(ni.HasValue ? (ni.Value * val) : (System.Nullable<int>)null);
			}
		}

		/// <summary>
		/// Nullable float for use with the editor.
		/// </summary>
		[Serializable]
		public class NullableFloat : Nullable<float>
		{
			public NullableFloat()
			{
			}

			public NullableFloat(float value)
				: base(value)
			{
			}

			public NullableFloat(System.Nullable<float> value)
				: base(value)
			{
			}

			public static implicit operator NullableFloat(System.Nullable<float> value)
			{
				return new NullableFloat(value);
			}

			public static implicit operator NullableFloat(float value)
			{
				return new NullableFloat(value);
			}

			public static NullableFloat operator *(NullableFloat nf, float val)
			{
				return new NullableFloat(nf.HasValue ? (nf.Value * val) : (System.Nullable<float>)null);
			}
		}

		/// <summary>
		/// Nullable boolean for use within the editor.
		/// </summary>
		[Serializable]
		public class NullableBool : Nullable<bool>
		{
			public NullableBool()
			{
			}

			public NullableBool(bool value)
				: base(value)
			{
			}

			public NullableBool(System.Nullable<bool> value)
				: base(value)
			{
			}

			public static implicit operator NullableBool(System.Nullable<bool> value)
			{
				return new NullableBool(value);
			}
		}
		
		/// <summary>
		/// Inherit from NullableEnumSavedAsString to allow an Enum to show up in the Inspector and Editor in Unity.
		/// This is similar to EnumSavedAsString with the addition of an empty state.
		/// </summary>
		/// <example>
		/// [Serializable]
		/// public class LightmapBakeTypeSavedAsString : NullableEnumSavedAsString<LightmapBakeType>
		/// {
		///     public LightmapBakeTypeSavedAsString() : base() {}
		///     public LightmapBakeTypeSavedAsString(LightmapBakeType value) : base(value) {}
		/// }
		/// </example>
		/// <example>
		/// // Reset a LightmapBakeType to the 'null' state.
		/// LightmapBakeTypeSavedAsString enum = new LightmapBakeTypeSavedAsString();
		/// enum.Value = null;
		/// </example>
		/// <example>
		/// // Usage to set a Type enum to Type.Foo value:
		/// enum.Value = Type.Foo;
		/// </example>
		/// <example>
		/// // Usage to determine if an Enum is in an error state.
		/// // (If the ParseStr() function is unable to bind
		/// // enum.Str to a value.)
		/// if (myEnum.IsError) {...};
		/// </example>
		[Serializable]
		public class NullableEnumSavedAsString<T>
			where T : struct
		{
			[SerializeField]
			private string str;
			/// <summary>
			/// As in EnumSavedAsString, only str is serialized. An empty str is the null state.
			/// </summary>
			T? value;

			public NullableEnumSavedAsString()
			{
				Debug.Assert(typeof(T).IsEnum,
					() => "Type '" + typeof(T).FullName + "' is not an enumeration!");
				Value = null;
			}

			public NullableEnumSavedAsString(T value)
			{
				Debug.Assert(typeof(T).IsEnum,
					() => "Type '" + typeof(T).FullName + "' is not an enumeration!");
				Value = value;
			}

			public T? Value
			{
				get
				{
					// An empty str is a deliberate null and is never parsed. A non-empty name that
					// fails to parse also returns null and is retried on each read.
					if (!value.HasValue && !string.IsNullOrEmpty(str))
					{
						ParseStr();
					}
					return value;
				}
				set
				{
					this.value = value;
					str = (this.value.HasValue) ? this.value.ToString() : string.Empty;
				}
			}

			public string Str
			{
				get
				{
					return str;
				}
			}

			public void Reset()
			{
				Value = null;
			}

			public override string ToString()
			{
				// Reads the cached field without parsing, so an entry not yet read since loading
				// prints as Null(str) even when str is valid.
				return string.Format("NullableEnumSavedAsString<{0}> ({1})", typeof(T).Name, (value.HasValue) ? value.Value.ToString() : string.Format("Null({0})", Str));
			}

			private void ParseStr()
			{
				try
				{
					value = (T)Enum.Parse(typeof(T), str);
				}
				catch
				{
					value = null;
				}
			}
		}

		[Serializable]
		public class Placement
		{
			[SerializeField]
			public Vector3 Position = Vector3.zero;
			[SerializeField]
			public Quaternion Rotation = Quaternion.identity;

			public Placement()
			{
				Reset();
			}

			public Placement(Vector3 position, Quaternion rotation)
			{
				Position = position;
				Rotation = rotation;
			}

			public virtual void Reset()
			{
				Position = Vector3.zero;
				Rotation = Quaternion.identity;
			}
		}

		/// <summary>
		/// Placement class which allows transform of the point relative to the input.
		/// </summary>
		[Serializable]
		public class OffsetPlacement : Placement
		{
			public OffsetPlacement()
			{
			}

			/// <summary>
			/// Position is in root's local space, so root's scale applies. Local (1,0,0) under a
			/// root scaled by 2 lands 2 units along root's x axis.
			/// </summary>
			public Vector3 GetWorldPosition(Transform root)
			{
				return root.TransformPoint(Position);
			}

			public void SetWorldPosition(Vector3 worldPosition, Transform root)
			{
				Position = root.InverseTransformPoint(worldPosition);
			}

			public Quaternion GetWorldRotation(Transform root)
			{
				// Rotation is relative to root. The setter below inverts this, so Get after Set
				// returns the same world rotation.
				return root.rotation * Rotation;
			}

			public void SetWorldRotation(Quaternion worldRotation, Transform root)
			{
				Rotation = Quaternion.Inverse(root.rotation) * worldRotation;
			}
		}

		/// <summary>
		/// Used for storing State or Values which vanish after x seconds.
		/// </summary>
		public class TimedNullable<T>
			where T : struct, IComparable
		{
			/// <summary>
			/// Lifetime in seconds, measured against Time.time.
			/// </summary>
			readonly float timer;
			T? value;
			float? endTime;

			public TimedNullable(float timer)
			{
				this.timer = timer;
			}

			/// <summary>
			/// Returns the value of '<see cref="Value"/>', unless the time elapsed since the last
			/// assignment has exceeded '<see cref="Timer"/>', in which case it returns null.
			/// Assign null to reset the timer clock.
			/// </summary>
			public T? Nullable
			{
				get
				{
					// Expiry is checked lazily on read, and once past endTime the value is
					// cleared. Example: set at time 5 with timer 2, it reads null after 7.
					if (value.HasValue && endTime != null && Time.time > endTime)
					{
						value = null;
					}
					return value;
				}
				set
				{
					this.value = value;
					// Every assignment restarts the clock. Assigning null clears the deadline.
					endTime = (this.value.HasValue) ? (float?)(Time.time + timer) : null;
				}
			}

			public T NullableOrDefault
			{
				get
				{
					T? val = Nullable;
					return val.HasValue ? val.Value : default(T);
				}
			}
		}

		public class TimedReference<T>
			where T : class
		{
			readonly float timer;
			T reference;
			float? endTime;

			public TimedReference(float timer)
			{
				this.timer = timer;
			}

			public T Reference
			{
				get
				{
					// Same lazy expiry as TimedNullable. A reference assigned null has no
					// deadline.
					if (endTime != null && Time.time > endTime)
					{
						reference = null;
					}
					return reference;
				}
				set
				{
					reference = value;
					endTime = (reference != null) ? (float?)(Time.time + timer) : null;
				}
			}

			public override string ToString()
			{
				// Shows seconds remaining, which can be negative if expired but not yet read
				// through Reference.
				return (reference != null) ? string.Format("{0}({1})", reference, (endTime != null) ? (endTime.Value - Time.time).ToString() : "None") : "Null";
			}
		}
	}
}
