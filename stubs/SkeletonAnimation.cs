// Stand-in for Spine's SkeletonAnimation: a component whose Reset() restarts its animation (restarts counts them).
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public int restarts;

	public void Reset ()
	{
		restarts++;
	}
}
