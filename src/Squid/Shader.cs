using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;

using Debug = FenvaVel.Debug;

namespace Squid {

	public static class Shader {

		/// <summary>
		/// Handles update callbacks for setting material parameters
		/// </summary>
		public interface IParameterHandler {

			event UpdateDelegate OnStart; // when Start() call comes in
			event UpdateDelegate OnUpdate; // when Update() call comes in
			event UpdateDelegate OnWillRender; // when OnWillRender() call comes it

			Material[] Materials { get; } // the materials to modify
		}

		/// <summary>
		/// Generic shader parameter with uniform input and output types.
		/// Useful when no conversion is required.
		/// </summary>
		public class Parameter<T> : Parameter<T, T> 
			where T : struct
		{
			// without smoothing speed
			public Parameter( IParameterHandler handler, string name, UpdateFrequency frequency ) :
				base( handler, name, frequency, (input, initial) => input )
			{}

			public Parameter( IParameterHandler handler, string name, UpdateFrequency frequency, ConversionDelegate<T,T> conversion ) :
				base( handler, name, frequency, conversion )
			{}

			// with smoothing speed (used for float inputs only)
			public Parameter( IParameterHandler handler, string name, UpdateFrequency frequency, float? smoothingSpeed ) :
				base( handler, name, frequency, smoothingSpeed, (input, initial) => input )
			{}

			public Parameter( IParameterHandler handler, string name, UpdateFrequency frequency, float? smoothingSpeed, ConversionDelegate<T,T> conversion ) :
				base( handler, name, frequency, smoothingSpeed, conversion )
			{}
		}

		public class Parameter<Input, Output> : IParameterDisplay
			where Input : struct
			where Output : struct
		{

			#region Fields

			readonly string name;
			readonly Material material;
			
			readonly float? smoothingSpeed;
			readonly ConversionDelegate<Input,Output> conversion;

			readonly Func<object> getShaderFunc;
			readonly Action<object> setShaderFunc;

			float? smoothingTime = null;
			Input? input = null;
			Input? value = null;
			Output? initial = null;
			Output? output = null;
			Output? shader = null;

			bool inputSet = false;

			#endregion Fields

			/// <summary>
			/// Create shader parameter
			/// </summary>
			public Parameter( IParameterHandler handler, string name, UpdateFrequency frequency, ConversionDelegate<Input,Output> conversion ) :
				this( handler, name, frequency, null, conversion )
			{}

			/// <summary>
			/// Create shader parameter
			/// </summary>
			public Parameter( IParameterHandler handler, string name, UpdateFrequency frequency, float? smoothingSpeed, ConversionDelegate<Input,Output> conversion ) {

				Debug.Assert( handler != null, "Shader.Parameter has null handler!" );
				Debug.Assert( !string.IsNullOrEmpty(name), () => "Shader.Parameter has "+( name == null ? "null" : "empty" )+" name!" );

				Debug.Assert( typeof(Input).Equals(typeof(Output)) || conversion != null, () => "Shader.Parameter has null conversion for varying types!" );

				// members
				this.name = name;
				// The parameter binds to the first handler material that has the property; later
				// materials with the same property are never updated, and with none found nothing
				// subscribes and Set has no effect.
				this.material = handler != null ? handler.Materials.FirstOrDefault( mat => mat.HasProperty(name) == true ) : null;
				if (this.material != null) {
					
					// subscribe to update
					if (handler != null)
					{
						if (frequency == UpdateFrequency.Static) { // call once
							// A Static parameter waits until Set has been called once, then
							// applies value and shader in the same Update and unsubscribes, so
							// later Set calls are ignored.
							UpdateDelegate updateOnce = null; // declared first so the handler can unsubscribe itself
							updateOnce = () => { // (called when OnUpdate triggered)
								if (inputSet) {
									UpdateValues();
									UpdateShader();
									handler.OnUpdate -= updateOnce; // unsubscribe
								}
							};
							handler.OnUpdate += updateOnce;
						} else { // call always
							// Values advance in Update but the material is only written in
							// OnWillRender, so several Set calls in one frame cost a single shader
							// write.
							handler.OnUpdate += UpdateValues; // update value in Update()
							handler.OnWillRender += UpdateShader; // update shader param before rendering
						}
					}

					// Smoothing only works on float inputs because UpdateValues casts through
					// object to float; any other input type silently drops the speed.
					this.smoothingSpeed = typeof(Input).Equals(typeof(float)) ? smoothingSpeed : null;
					this.conversion = conversion;

					// value pointers	
					if (typeof(Output) == typeof(float)) {
						getShaderFunc = GetShaderFuncFloat;
						setShaderFunc = SetShaderFuncFloat;
					} else if (typeof(Output) == typeof(Vector4)) {
						getShaderFunc = GetShaderFuncVector4;
						setShaderFunc = SetShaderFuncVector4;
					} else if (typeof(Output) == typeof(Color)) {
						getShaderFunc = GetShaderFuncColor;
						setShaderFunc = SetShaderFuncColor;
					} else {
						Debug.Warning( "Unhandled shader parameter type '"+typeof(Output).FullName+"'!" );
					}

					// load initial
					object func = getShaderFunc != null ? getShaderFunc() : null;
					// Initial is read at construction and reread on the first write in
					// UpdateShader, so it reflects the material before this parameter changed it.
					initial = func != null ? (Output)func : (Output?)null;
				}
			}

			/// <summary>
			/// Value before adjust.
			/// </summary>
			public Output? Initial { get { return initial; } }

			#region Input Setters

			/// <summary>
			/// Sets input.
			/// </summary>
			public void Set( Input? input ) {
				Set( input, null );
			}

			/// <summary>
			/// Sets input and smoothing time.
			/// </summary>
			public void Set( Input? input, float? smoothingTime ) {
				this.input = input;
				this.smoothingTime = smoothingTime;
				inputSet = true;
			}

			#endregion Input Setters

			#region Debug Display

			public string DisplayLabel { get { return "\""+name + "\""; } }
			public string DisplayValue { get {
				string value = string.Empty;
				if (material == null) {
					value += "No material found";
				} else if (input != null && this.value != null) { // detailed
					value += input.Value.Equals(this.value.Value) ? ParamToString(this.value) : string.Format( "{0}({1})", ParamToString(input), ParamToString(this.value) ); // unsmoothed(smoothed)
					if (output != null && !typeof(Input).Equals(typeof(Output))) value += "->" + ParamToString(output); // conversion
				} else if (initial != null) { // simple
					value = "(" + initial.Value + ")";
				}
				return value;
			} }

			public override string ToString() {
				return string.Format( "{0}({1}) {2}", name, material != null ? material.name.Replace(" (Instance)",string.Empty) : "Null Mat.", DisplayValue );
			}

			#endregion Debug Display

			#region Value Updaters

			/// <summary>
			/// Update value from input (smoothing if required)
			/// Called once every frame, in Update().
			/// </summary>
			void UpdateValues() {
				// Smoothing needs a previous value; on the first update value is null, so the
				// input is taken as is and easing starts from the next change.
				if ((smoothingTime != null || smoothingSpeed != null) && input != null && value != null) { // has target, smooth
					if (!input.Value.Equals( value.Value )) { // changed
						float dest = (float)(object)input.Value, val = (float)(object)value.Value, step = 0f;
						if (smoothingTime != null) { // linear time
							// Linear time covers the remaining distance over the remaining time,
							// e.g. 0 to 1 over 0.5s at 0.1s frames moves 0.2 per frame;
							// smoothingTime may reach zero or below, giving a huge step that the
							// clamp below turns into a snap.
							step = Time.deltaTime / (smoothingTime.Value) * (dest - val);
							smoothingTime -= Time.deltaTime;
						} else { // speed-based
							// Speed-based smoothing moves a fixed amount per second, e.g. speed 2
							// at 0.1s frames moves 0.2 per frame toward the target.
							step = Time.deltaTime * smoothingSpeed.Value * (val < dest ? 1f : -1f);
						}
						// Clamping to dest when the step would overshoot prevents oscillating
						// around the target.
						val =  Mathf.Abs(dest-val) < Mathf.Abs(step) ? dest : (val + step);
						value = (Input)(object)val;
					} 
				} else { // no target, skip smoothing
					value = input;
				}
				// Without a conversion output stays null, so UpdateShader never writes; same-type
				// parameters built through the two-argument constructor get an identity conversion
				// for this reason.
				if (value != null && conversion != null) {	// convert
					Debug.Assert( initial != null, () => "Trying to convert value for with no initial value stored!" );
					output = conversion( (Input)value, initial.GetValueOrDefault() );	
				} else { // same output as input
					output = null; 
				}
			}
			
			/// <summary>
			/// Update shader parameter from value.
			/// Called before rendering, only when input changes.
			/// </summary>
			void UpdateShader() {
				// The material is only written when output differs from the last written value.
				if (output != null && (shader == null || EqualityComparer<Output>.Default.Equals(output.Value,shader.Value) == false)) { // changed, load stored initial if required
					if (shader == null && getShaderFunc != null) {
						object func = getShaderFunc();
						initial = func != null ? (Output)func : (Output?)null;
					}
					shader = output;
					if (setShaderFunc != null && material != null) setShaderFunc( (Output)shader );
				} else if (output == null && shader != null) { // reverted
					shader = output;
					if (initial != null && setShaderFunc != null && material != null) setShaderFunc( initial.Value );
				}
			}
			
			/// <summary>
			/// Nicer default Vector/Color ToString.
			/// </summary>
			string ParamToString( object param ) {
				if (param.GetType().Equals(typeof(float))) { // clip long decimals at 0.000
					return ((float)param).ToString( "0.###" );
				} else if (param.GetType().Equals(typeof(Color))) { // split onto lines, 0.00
					Color color = (Color)param;
					return string.Format( "RGB({0:0.00},{1:0.00},{2:0.00},{3:0.00})", color.r,color.g,color.b,color.a );
				} else if (param.GetType().Equals(typeof(Vector4))) { // split onto lines, 0.00
					Vector4 vector = (Vector4)param;
					return string.Format( "({0:0.00},{1:0.00},{2:0.00},{3:0.00})", vector.x,vector.y,vector.z,vector.w );
				}
				return param.ToString();
			}

			#endregion Value Updaters

			#region Get/SetShaderFuncs

			object GetShaderFuncFloat() {
				return material.HasProperty(name) ? (object)material.GetFloat(name) : null;
			}

			void SetShaderFuncFloat( object value ) {
				material.SetFloat( name, (float)value );
			}

			object GetShaderFuncVector4 () {
				return material.HasProperty(name) ? (object)material.GetVector(name) : null;
			}

			void SetShaderFuncVector4( object value ) {
				material.SetVector( name, (Vector4)value );
			}

			object GetShaderFuncColor () {
				return material.HasProperty(name) ? (object)material.GetColor(name) : null;
			}

			void SetShaderFuncColor( object value ) {
				material.SetColor( name, (Color)value );
			}

			#endregion Get/SetShaderFuncs
		}

		public enum UpdateFrequency { 
			Static, // update once when input is set
			Dynamic // update always
		}
		
		public delegate void UpdateDelegate();
		
		public delegate Output ConversionDelegate<Input,Output>( Input value, Output initial );

		public interface IParameterDisplay {
			string DisplayLabel {get;}
			string DisplayValue {get;}
		}
	}
}
