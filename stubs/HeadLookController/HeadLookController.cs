// Stand-in for the HeadLookController procedural head-look script: it only holds its target.
using UnityEngine;

public class HeadLookController : MonoBehaviour
{
	public Vector3 target;
}
