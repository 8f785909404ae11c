/*
 * Plays shield hit effects on each collision, cycling through four hit slots and draining energy
 * until a shield-down effect plays.
 */
using UnityEngine;

[System.Serializable]
public class ShieldBrain : EchoGameObject
{
	public float shieldEnergy;
	public int curShieldHit;
	
	override public void Start()
	{
		shieldEnergy = 1.0f;
		curShieldHit = 0;
	}
	override public void ShieldHit(int ishieldhitid, Vector3 ishootdir, float iduration)
	{
		EchoFXEvent.ShieldHit_echoShader(this,ishieldhitid,ishootdir,0.02f,0.5f,iduration);
		EchoFXEvent.Random_echoUV(this,iduration);
	}
	//COLLISION
	override public void OnCollisionEnter(Collision col)
	{
		Vector3 shootdir = cachedTransform.position - col.transform.position;
		ShieldHit(curShieldHit,shootdir,1.0f);
		// Cycles 0,1,2,3,0 so consecutive hits get different hit ids.
		curShieldHit = (curShieldHit+1)%4;
		
		shieldEnergy -= 0.1f;
		// Energy is never restored here, so every later hit replays shield-down.
		if(shieldEnergy<=0.0f)
		{
			EchoFXEvent.ShieldDown_echoShader(this,0.5f,2.0f);
		}
	}
}
