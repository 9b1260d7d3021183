using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Squid.Anim
{
	/// <summary>
	/// One level of an animation blend tree. Choosing a node (or a weighted set of nodes) sets the
	/// weight each node heads for, and every choice moves the weights toward those targets at a
	/// rate of 1 per transition time, so a node at full weight fades out over exactly that time. A
	/// transition time of 0 applies the choice at once. Enumerating gives the leaves; a node with a
	/// child Blender multiplies the child's weights by its own.
	/// </summary>
	public class Blender : IEnumerable<Influence>
	{
		private readonly float transitionTime;
		private readonly BlendNode[] nodes;
		private readonly float[] weights;
		private readonly float[] targets;

		/// <summary>
		/// Game time of the last step, so two choices in one frame move the weights only once.
		/// Null until the first step after construction, Reset or Refresh, which then moves them by
		/// one frame's time.
		/// </summary>
		private float? lastStepTime;

		public Blender(params BlendNode[] nodes)
			: this(0f, nodes)
		{
		}

		public Blender(float transitionTime, params BlendNode[] nodes)
		{
			this.transitionTime = transitionTime;
			this.nodes = nodes;
			this.weights = new float[nodes.Length];
			this.targets = new float[nodes.Length];
			Reset();
		}

		/// <summary>
		/// Gives the named node full weight and fades the others out.
		/// </summary>
		public void Choose(string name)
		{
			Choose(Remainder.Discard, new Selection(name, 1f));
		}

		/// <summary>
		/// Gives the named node the intensity as its weight. With Share, what is left of 1 is split
		/// evenly between the other nodes; with Discard they fade out. For example, an intensity
		/// of 0.25 shared with one other node gives it 0.75.
		/// </summary>
		public void Choose(string name, float intensity, Remainder remainder)
		{
			Choose(remainder, new Selection(name, intensity));
		}

		/// <summary>
		/// Gives each selected node its weight. With Share, what is left of 1 (never below 0) is
		/// split evenly between the nodes not selected; with Discard they fade out.
		/// </summary>
		public void Choose(Remainder remainder, params Selection[] selections)
		{
			bool[] selected = new bool[this.nodes.Length];
			float total = 0f;
			foreach (Selection selection in selections)
			{
				int index = IndexOf(selection.Name);
				if (index >= 0)
				{
					selected[index] = true;
					this.targets[index] = selection.Weight;
					total += selection.Weight;
				}
			}

			int others = 0;
			foreach (bool isSelected in selected)
			{
				if (!isSelected) others++;
			}

			float share = (remainder == Remainder.Share && others > 0) ? Mathf.Max(0f, 1f - total) / others : 0f;
			for (int i = 0; i < this.nodes.Length; i++)
			{
				if (!selected[i]) this.targets[i] = share;
			}

			Step();
		}

		/// <summary>
		/// Takes the weights back from the clips, given each leaf's current weight by name. A child
		/// Blender keeps its leaves' shares of their sum, and its node takes the sum, so the tree
		/// yields the same weights as the clips. A child whose leaves all read 0 keeps its shares.
		/// </summary>
		public void Refresh(Func<string, float> weightOf)
		{
			Refresh(weightOf, false);
		}

		/// <summary>
		/// Puts every node back to its starting weight, with nothing left to fade.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < this.nodes.Length; i++)
			{
				this.weights[i] = this.nodes[i].Weight ?? 0f;
				this.targets[i] = this.weights[i];
			}
			this.lastStepTime = null;
		}

		public IEnumerator<Influence> GetEnumerator()
		{
			for (int i = 0; i < this.nodes.Length; i++)
			{
				BlendNode node = this.nodes[i];
				if (node.Child != null)
				{
					foreach (Influence influence in node.Child)
					{
						yield return new Influence(influence.Name, influence.Layer ?? node.Layer, this.weights[i] * influence.Weight);
					}
				}
				else
				{
					yield return new Influence(node.Name, node.Layer, this.weights[i]);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Returns the sum of the leaf weights read under this Blender. As a child, the weights are
		/// kept as shares of that sum.
		/// </summary>
		private float Refresh(Func<string, float> weightOf, bool asShares)
		{
			float[] read = new float[this.nodes.Length];
			float total = 0f;
			for (int i = 0; i < this.nodes.Length; i++)
			{
				BlendNode node = this.nodes[i];
				read[i] = node.Child != null ? node.Child.Refresh(weightOf, true) : weightOf(node.Name);
				total += read[i];
			}

			if (!asShares || total > 0f)
			{
				for (int i = 0; i < this.nodes.Length; i++)
				{
					this.weights[i] = asShares ? read[i] / total : read[i];
				}
			}
			this.lastStepTime = null;
			return total;
		}

		/// <summary>
		/// Moves the weights toward their targets by the time since the last step.
		/// </summary>
		private void Step()
		{
			float now = Time.time;
			float deltaTime = this.lastStepTime.HasValue ? now - this.lastStepTime.Value : Time.deltaTime;
			this.lastStepTime = now;

			for (int i = 0; i < this.nodes.Length; i++)
			{
				this.weights[i] = this.transitionTime > 0f
					? Mathf.MoveTowards(this.weights[i], this.targets[i], deltaTime / this.transitionTime)
					: this.targets[i];
			}
		}

		private int IndexOf(string name)
		{
			for (int i = 0; i < this.nodes.Length; i++)
			{
				if (this.nodes[i].Name == name) return i;
			}
			return -1;
		}
	}
}
