using UnityEngine;

/// <summary>
/// On the boss's arms and head: a crate (an object with TeleKinesis) colliding with it hits the
/// boss in this part. The head only counts while the boss's head is vulnerable.
/// </summary>
public class TKBossArm : MonoBehaviour {

	public enum BodyPartEnum {
		LeftArm,
		RightArm,
		Head
	}

	public BodyPartEnum BodyPart;

	private TKBossScript _boss;

	void Awake () {
		_boss = FindObjectOfType(typeof(TKBossScript)) as TKBossScript;
	}

	void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.GetComponent<TeleKinesis>() == null) {
			return;
		}

		if (BodyPart == BodyPartEnum.Head && !_boss.IsHeadVulnerable) {
			return;
		}

		TKUtil.Log(collision.gameObject.name + " hit the boss's " + BodyPart);
		_boss.HitByCrate(BodyPart);
	}
}
