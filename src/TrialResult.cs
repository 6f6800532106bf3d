/*
 * Holds one line of a trial's outcome. It is either a special marker named gag, small or large, or
 * a simulated effect result with the number of patients affected, the measured result and the
 * expected one. TrialData builds these and combines them into ratings.
 */
using UnityEngine;

public class TrialResult {
	
	// all the effects results that this trial has calculated
	public string id;
	public int effected;
	public int expResult;
	public int result;
	
	public TrialResult(){
		
	}
	
	public TrialResult(string specialId){
		id = specialId;
		// Gag and small markers score 51, which the rating code counts as a positive result. Any
		// other id keeps 0.
		if (id == "gag"){
			result = 51;
		} else if (id == "small"){
			result = 51;
		}
	}
	
	public TrialResult(string specialId, int resultSoFar){
		id = specialId;
		if (id == "large"){
			result = resultSoFar;
		}
	}
	
	public TrialResult(Effect effect, ProductData product, int nPatients, float accuracyFactor){
		id = effect.id;
		
		float total = 0;
		
		float productStrength = effect.CalculateStrength(product.concentration, product.type, product.player);
		// Samples nPatients / accuracyFactor patients and then multiplies the total by
		// accuracyFactor. With 40 patients and a factor of 2, that is 20 random draws of 0 to 99,
		// each counting double.
		for (int i = 0; i < (int)(nPatients / accuracyFactor); i ++){
			total += Random.Range(0, 100) * productStrength;
		}
		total *= accuracyFactor;
		
		if (effect.level < 0){ // negative effect
			// The affected count is capped at the number of patients.
			effected = Mathf.Min(nPatients, Mathf.RoundToInt(total * ProductData.GetSideEffectOccurenceFactor() / 5000f));
		} else { // positive effect
			effected = Mathf.Min(nPatients, Mathf.RoundToInt(total * effect.helpRate / 5000f));
		}
		
		if (effect.level >= 0){
			// The share affected is scaled against helpRate: 20 of 50 patients with helpRate 0.5
			// gives 0.4 / 0.5 * 10000 = 8000. The expected value is simply strength times 100.
			result = (Mathf.RoundToInt(((float)effected / nPatients) / effect.helpRate * 10000f));
			expResult = Mathf.RoundToInt(productStrength * 100);
		} else {
			result = Mathf.RoundToInt((((float)effected * effect.level) / nPatients) * ProductData.GetSideEffectBrandConstant()
			 																			 * (1f - product.GetBestLevelCure() / ProductData.GetCureSideEffectReducingFactor()) * 100);
			expResult = Mathf.RoundToInt(productStrength * ProductData.GetSideEffectOccurenceFactor() / 100f * effect.level * ProductData.GetSideEffectBrandConstant()
			 										   * (1f - product.GetBestLevelCure() / ProductData.GetCureSideEffectReducingFactor()) * 100);
		}
	}
	
	public float GetResult(){
		return result;
	}
	
	public string AddResultDesc(string resultDesc, int nPatients){
		string desc = string.Empty;
		if (id == "gag"){
			desc = SingletonPrefab<Backbone>.instance.SS("&trialgaggingclauseincluded>");
		} else if (id == "small"){
			desc = SingletonPrefab<Backbone>.instance.SS("&triallownumberofpatients>");
		} else if (id == "large"){
			desc = SingletonPrefab<Backbone>.instance.SS("&trialhighnumberofpatients>");
		} else {
			desc = SingletonPrefab<Backbone>.instance.SS("&brand_"+id+">", new string[]{effected.ToString()}) + " (" + ((float)effected / nPatients).ToString("p0") + ")";
		}
		if (resultDesc == string.Empty){
			return desc;
		} else {
			return resultDesc + "\n" + desc;
		}
	}
	
	public string AddResultRating(string resultRating){
		Rating rating;
		// Non-positive results are shifted by 51, as in the side-effect rating, so -10 rates as
		// 41.
		if (result <= 0){
			rating = ProductData.GetRating(51+result);
		} else {
			rating = ProductData.GetRating(result);
		}
		if (resultRating == string.Empty){
			return ProductData.GetStringByRating(rating);
		} else {
			return resultRating + "\n" + ProductData.GetStringByRating(rating);
		}
	}
}
