/*
 * Reads goal values out of a challenge's conditions: each method takes its value from the first
 * condition that qualifies, and returns 0 when none does.
 */
using UnityEngine;

public class Challenge {
	
	public string id;
	
	public string save;
	
	public ChallengeCondition[] conditions;
	
	public Challenge(){
	}
	
	public int GetWinningNumber(){
		foreach (ChallengeCondition con in conditions){
			if (con.GetNumberOfRatings() > 1){ // shows 3 stars to represent something
				return con.GetCurrentValue();
			}
		}
		return 0;
	}
	
	public int GetExpertTime(){
		foreach (ChallengeCondition con in conditions){
			// GetExpertTime reads index 1 and GetMasterTime reads index 2 of beforeYears,
			// converting years to ticks. Conditions with shorter arrays are skipped.
			if (con.beforeYears != null && con.beforeYears.Length > 1){
				return TickManager.GetTickNumberFromYears(con.beforeYears[1]);
			}
		}
		return 0;
	}
	
	public int GetMasterTime(){
		foreach (ChallengeCondition con in conditions){
			if (con.beforeYears != null && con.beforeYears.Length > 2){
				return TickManager.GetTickNumberFromYears(con.beforeYears[2]);
			}
		}
		return 0;
	}
}
