/*
 * Tracks a telekinesis energy pool. Lifting an object spends mass times EnergyPerMass, dropping
 * one refunds it up to MaxEnergy, and each change updates a meter found by name in Awake. Running
 * dry starts a coroutine that refills the pool, forces every TeleKinesis object to drop and
 * messages the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("TK/Energy Manager")]
public class TKEnergyManager: MonoBehaviour {
	
	public float MaxEnergy = 10f;
	public float EnergyPerMass = 2f;
	private float _currentEnergy;
	private TKEnergyMeter _meter;
	private Transform _player;
	
	
	private float _totalEnergyUsed;
	private float _lastLabelUpdate;
	
	public bool HasDepletedEnergy{
		get{return _hasDepletedEnergy;}
		set{_hasDepletedEnergy=value;}
	}
	
	private bool _hasDepletedEnergy=false;
	
	void Start () {
		_currentEnergy = MaxEnergy;
		_lastLabelUpdate = Time.time;
	}
	
	void Awake () {
        _meter = GameObject.Find("TK Meter").GetComponent<TKEnergyMeter>();
		_player = GameObject.Find("Kyle").transform;
	}
	
	void Update () {
		// Accumulates the deficit over time: 4 units short for 2 seconds adds 8. The label
		// refreshes at most every half second.
		_totalEnergyUsed+=(MaxEnergy - _currentEnergy) * Time.deltaTime;
		if (Time.time > _lastLabelUpdate + 0.5f){
			_meter.UpdateKULabel(_totalEnergyUsed);	
			_lastLabelUpdate = Time.time;
		}
	}
	
	private IEnumerator DropAllObjects(){
		yield return new WaitForSeconds(1f);
		_currentEnergy = MaxEnergy;
        TeleKinesis[] moveables = GameObject.FindSceneObjectsOfType(typeof(TeleKinesis)) as TeleKinesis[];
        for (int i = 0; i < moveables.Length; i++)
        {
            moveables[i].ForceDrop();
        }
		_player.SendMessage("RanOutOfEnergy");
        _hasDepletedEnergy = true;
		// The meter keeps its empty reading for 3 more seconds before it shows the refilled pool.
		yield return new WaitForSeconds(3);
		_meter.UpdateMeter(_currentEnergy / MaxEnergy);
	}	
	
	public void OnLift(float mass){
		// Mass 2 with EnergyPerMass 2 takes 4 from a full 10, leaving the meter at 0.6.
		_currentEnergy -= mass*EnergyPerMass;
		TKUtil.Log("Current Energy: "+_currentEnergy);
		_meter.UpdateMeter(_currentEnergy / MaxEnergy);
		if (_currentEnergy <= 0){
			StartCoroutine(DropAllObjects());	
		}
	}

    public void OnDrop(float mass)
    {
		_currentEnergy += mass*EnergyPerMass;
		if (_currentEnergy >= MaxEnergy){
			_currentEnergy = MaxEnergy;
		}
		_meter.UpdateMeter(_currentEnergy / MaxEnergy);
		
    }
	
	public float GetTotalEnergy(){
		return _totalEnergyUsed;	
	}

	
	
}
