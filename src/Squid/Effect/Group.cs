using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Squid
{
	namespace Effect
	{
		/// <summary>
		/// Applies an agent's effect to a set of responders: each Update a responder within its
		/// Radius of the agent is started, and one that has left it is ended. End ends every
		/// responder still under the effect.
		/// </summary>
		public class Group
		{
			private readonly List<AssociationResponder> responders;
			private readonly Agent agent;
			private readonly HashSet<AssociationResponder> affected = new HashSet<AssociationResponder>();

			public Group(IEnumerable<AssociationResponder> responders, Agent agent)
			{
				this.responders = responders.ToList();
				this.agent = agent;
			}

			public void Update()
			{
				// A destroyed responder is dropped without an end, as nothing is left to end.
				responders.RemoveAll(responder => responder == null);
				affected.RemoveWhere(responder => responder == null);

				if (agent.Transform == null)
				{
					return;
				}

				Vector3 position = agent.Transform.position;
				foreach (AssociationResponder responder in responders)
				{
					bool within = (responder.transform.position - position).sqrMagnitude < responder.Radius * responder.Radius;
					if (within && !affected.Contains(responder))
					{
						affected.Add(responder);
						responder.EffectStart(agent.Payload);
					}
					else if (!within && affected.Contains(responder))
					{
						affected.Remove(responder);
						responder.EffectEnd(agent.Payload);
					}
				}
			}

			public void End()
			{
				foreach (AssociationResponder responder in affected.ToList())
				{
					if (responder != null)
					{
						responder.EffectEnd(agent.Payload);
					}
				}
				affected.Clear();
			}
		}
	}
}
