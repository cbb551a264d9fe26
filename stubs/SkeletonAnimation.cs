// Stand-in for Spine's SkeletonAnimation: a component that plays its animation from the time it was last reset.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public float time;
	public int restarts;

	void Update ()
	{
		time += Time.deltaTime;
	}

	public void Reset ()
	{
		time = 0;
		restarts++;
	}
}
