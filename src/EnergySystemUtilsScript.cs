/*
 * Keeps the saved energy count refilling over real time. One unit regenerates per
 * energySystemFillRateMin minutes since lastGrantTime, up to energySystemMaxCount. energyCheck
 * applies any grants that are due and moves lastGrantTime forward. energySystemMainLoop repeats
 * that once a second while energy is below the maximum, firing the change event on each pass so
 * the displays refresh. initialize and resuming from pause catch up on time spent away.
 * decreaseLives and increaseLives change the count directly, save, and notify.
 */
using UnityEngine;
using System.Collections;

using System;
using UnityEngine.Events;
using System.Collections.Generic;

public class EnergySystemUtilsScript : MonoBehaviour
{    	
	/// <summary>
	/// True while the loop coroutine should keep running; clearing it stops the loop at its next
	/// check, and decreaseLives reads it before starting a loop.
	/// </summary>
	private bool energyLoopIsWorking;
	
	void OnApplicationPause(bool pause) {
		if (pause == false) {
			// Runs with false on resume; calling energyCheck in the condition applies grants
			// earned while away, even when the loop is not started.
			if(GameData.playerData.energySystem.energySystemEnabled && energyCheck()) {
				StartCoroutine( energySystemMainLoop() );
			}
			EventManagerScript.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE);
		}
	}

	public void initialize() {
		if(GameData.playerData.energySystem.energySystemEnabled && energyCheck()) {
			StartCoroutine( energySystemMainLoop() );
		}
		EventManagerScript.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE);
	}

	public void decreaseLives(uint numOfLives) {
		if(GameData.playerData.energySystem.energySystemEnabled) {
			// Clamps at 0 instead of letting the unsigned count wrap: 2 minus 3 leaves 0.
			if(GameData.playerData.energySystem.currentCount >= numOfLives) {
				GameData.playerData.energySystem.currentCount -= numOfLives;			
			}
			else {
				GameData.playerData.energySystem.currentCount = 0;
			}
            if (GameData.playerData.energySystem.currentCount < GameData.playerData.energySystem.energySystemMaxCount && !energyLoopIsWorking)
            {
                // Restarting the clock from now makes the first refill come a full period after
                // spending; if the loop is already running, its lastGrantTime is kept.
                GameData.playerData.energySystem.lastGrantTime = DateTime.Now.ToBinary();
                StartCoroutine(energySystemMainLoop());
            }
			GameData.SaveData();
			EventManagerScript.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE);
		}
	}

	public void increaseLives(uint numOfLives) {
		if(GameData.playerData.energySystem.energySystemEnabled) {
			// Not capped at the maximum here; reaching or passing it clears the flag, so a running
			// loop exits after its current wait.
			GameData.playerData.energySystem.currentCount += numOfLives;
			if(GameData.playerData.energySystem.currentCount >= GameData.playerData.energySystem.energySystemMaxCount) {
				energyLoopIsWorking = false;
			}
			GameData.SaveData();
			EventManagerScript.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE);
		}
	}

    public IEnumerator energySystemMainLoop() {
        energyLoopIsWorking = true;
		while(GameData.playerData.energySystem.energySystemEnabled && energyLoopIsWorking) {
			if(!energyCheck()) {
				energyLoopIsWorking = false;
			}
			// Fired on every pass, including the last, so the displays show the final count before
			// the loop ends.
			EventManagerScript.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__CHANGE);
			if(energyLoopIsWorking) {
				yield return new WaitForSeconds(1);
			}
        }
    }

	public static double getNumOfSecondsToNextGrant() {
		DateTime lastGrantTime = DateTime.FromBinary(GameData.playerData.energySystem.lastGrantTime);
		DateTime now = DateTime.Now;		
		TimeSpan timePassedFromLastGrant = now.Subtract(lastGrantTime);	
		double numOfSecondsFromLastGrant = timePassedFromLastGrant.TotalSeconds;
		// With a 10 minute rate and 130 s elapsed this returns 470; it goes negative when grants
		// are overdue and energyCheck has not yet run.
		double numOfSecondsToNextGrant = ((GameData.playerData.energySystem.energySystemFillRateMin*60)-numOfSecondsFromLastGrant); 
		return numOfSecondsToNextGrant;
	}

	private bool energyCheck() {
        bool keepLoopWorking = false;

        if (GameData.playerData.energySystem.currentCount < GameData.playerData.energySystem.energySystemMaxCount) {
			DateTime lastGrantTime = DateTime.FromBinary(GameData.playerData.energySystem.lastGrantTime);
			DateTime now = DateTime.Now;
			TimeSpan timePassedFromLastGrant = now.Subtract(lastGrantTime);
			// Counts whole periods only: with a 10 minute rate and 25 minutes passed, 2 units are
			// added.
			uint numOfLifeToAdd = (uint)(timePassedFromLastGrant.TotalMinutes/GameData.playerData.energySystem.energySystemFillRateMin);
			if(numOfLifeToAdd > 0) {
				GameData.playerData.energySystem.currentCount += numOfLifeToAdd;
                if (GameData.playerData.energySystem.currentCount >= GameData.playerData.energySystem.energySystemMaxCount) {
					// Reaching the maximum clamps the count and leaves lastGrantTime unchanged;
					// decreaseLives resets it when energy is next spent.
					GameData.playerData.energySystem.currentCount = GameData.playerData.energySystem.energySystemMaxCount;
					keepLoopWorking = false;
                } else {
					double totalSeconds = timePassedFromLastGrant.TotalSeconds;
					double fillPeriodSeconds = GameData.playerData.energySystem.energySystemFillRateMin*60;
					// Keeps partial progress: 1500 s % 600 s leaves 300, so lastGrantTime becomes
					// now minus 300 s and the next grant comes in 5 minutes.
					double leftover = totalSeconds % fillPeriodSeconds;
					DateTime newLastGrantTime = now.AddSeconds(-leftover); //save the last second update extra things
					GameData.playerData.energySystem.lastGrantTime = newLastGrantTime.ToBinary();
					
					if(GameData.playerData.energySystem.currentCount < GameData.playerData.energySystem.energySystemMaxCount) {
                        keepLoopWorking = true;
                    }
                }
				GameData.SaveData();
			}
			else {		
				// No full period has passed yet, so polling continues; at or above the maximum
				// nothing changes and false is returned.
				keepLoopWorking = true;
			}
		}

        return keepLoopWorking;
	}	
}
