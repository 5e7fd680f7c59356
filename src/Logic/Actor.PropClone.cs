/*
 * Adds a copying method to the actor property set.
 */
using UnityEngine;

namespace Logic
{
	internal partial class Actor : MapObj, IActor, IMapObj
	{
        public partial class ActorProp
        {
			public Actor.ActorProp Clone()
			{
				// Shallow copy, so reference-type fields remain shared with the original.
				return base.MemberwiseClone() as Actor.ActorProp;
			}
		}
	}

}
