/*
 * Pulls both hands of the Animator toward optional target transforms. Start caches the Animator.
 * Unity calls OnAnimatorIK during IK passes. It applies weight to both hands and, for each hand
 * with a target assigned, that target's position.
 */
using System;
using UnityEngine;

public class PlayerIKController : MonoBehaviour
{
	[Range (0.0f, 1.0f)]
	public float weight = 1.0f;

	private void Start ()
	{
		animator = GetComponent<Animator>();
	} 

	private void OnAnimatorIK (int layerIndex)
	{
		if (animator)
		{
			animator.SetIKPositionWeight(AvatarIKGoal.RightHand, weight);
			animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, weight);

			if (rightHandFollowObj != null)
			{
				animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandFollowObj.position);
			}
			if(leftHandFollowObj != null)
			{
				animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandFollowObj.position);
			}
		}
	}
	public Transform rightHandFollowObj;
	public Transform leftHandFollowObj;
	protected Animator animator;
}
