using UnityEngine;

/// <summary>
/// On a player model's rig (beside its Animator): the targets the inverse kinematics turns the head and
/// hands to: the keeper's hand to the ball, the head towards lookObj.
/// </summary>
public class IKControl : MonoBehaviour
{
	public enum SavingHand { LEFT, RIGHT, BOTH }

	public bool ikActive;
	public bool idleHead;
	public bool idleArms;
	public bool isHome;
	public Transform rightHandObj;
	public Transform lookObj;
	public SavingHand handToUse = SavingHand.BOTH;
}
