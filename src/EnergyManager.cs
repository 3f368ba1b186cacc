/*
 * Regenerates energy over time outside the game scene once StartEnergyManager has been called.
 * MyStatus.status.healingTime holds the epoch-millisecond time the next point is due, with 0
 * meaning no timer, and the header is redrawn as the values change.
 */
using UnityEngine;
using LitJson;

public class EnergyManager : MonoBehaviour {
	public static EnergyManager Instance;
	
	private bool IsStarted;
	
	public EnergyManager() {}
	
	void Start () {
		Instance = this;
		IsStarted = false;
	}
	
	public void StartEnergyManager()
	{
		IsStarted = true;
	}
	
	void Update () 
	{
		
		// Runs only after StartEnergyManager, outside the game, and while energy is below max.
		if(IsStarted && Loader.Instance != null && !Loader.Instance.IsGame && MyStatus.status.energy < MyStatus.status.maxEnergy) {
			HeaderAndFooter.Instance.Header.RedrawEnergyLeftTime ();
			if (MyStatus.status.healingTime <= APIBase.GetEpochMills()) {
				if (MyStatus.status.healingTime != 0) {
					// The +1 counts the point due at healingTime itself: with an interval of
					// 300000 ms and now 700000 ms past healingTime, 2 + 1 = 3 points are added and
					// healingTime moves 900000 ms forward, so the next point is 200000 ms away.
					int recoveredEnergy = (int) ((APIBase.GetEpochMills() - MyStatus.status.healingTime) / SystemSettings.Parameters.ENERGY_TIME_M_SEC) + 1;
					MyStatus.status.AddEnergy(recoveredEnergy, true);
					MyStatus.status.healingTime += SystemSettings.Parameters.ENERGY_TIME_M_SEC * recoveredEnergy;
					HeaderAndFooter.Instance.Header.RedrawEnergy ();
					HeaderAndFooter.Instance.Header.RedrawEnergyLeftTime ();
					if (MyStatus.status.energy >= MyStatus.status.maxEnergy) {
						// Full energy stops the timer.
						MyStatus.status.healingTime = 0;
					}
				} else {
					// With no timer running, the next point is due one interval from now.
					MyStatus.status.healingTime = (APIBase.GetEpochMills() + SystemSettings.Parameters.ENERGY_TIME_M_SEC);
				}
			}
		}
	}
}
