/*
 * Tracks one product trial from start to results. The constructor records the current tick and
 * sets the duration to the patient count. Update, called with a product, finishes the trial once
 * that many ticks have passed: it computes results, moves the trial to the front of
 * completedTrials and queues a message. The rating methods summarize the result list. The Exp
 * variants sum expResult but still group entries by the sign of result, and the GetComp methods
 * compare actual against expected ratings.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrialData {
	public string type;
	public double accuracyFactor;
	public int startTick;
	public int duration;
	public int numberOfPatients;
	public ProductData product;
	public List<TrialResult> results = new List<TrialResult>();
	public bool gaggingClause;
	public bool gagged;
	
	private string companyName;
	
	public TrialData(){
		
	}
	
	public TrialData(string type, float accuracyFactor, int nPatients, bool gaggingClause, ProductData product){
		this.type = type;
		this.accuracyFactor = accuracyFactor;
		this.numberOfPatients = nPatients;
		this.gaggingClause = gaggingClause;
		startTick = SingletonPrefab<Backbone>.instance.tickManager.tickNumber;
		// Each patient adds one tick of duration, so 40 patients finish 40 ticks after startTick.
		duration = nPatients;
		this.product = product;
	}
	
	public string GetCompanyName(){
		// The display name is looked up once and cached for later calls.
		if (companyName == null){
			companyName =  SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[product.player].GetDisplayName();
		}
		return companyName;
	}
	
	public void Update(ProductData product){
		// Results are calculated before the move because CalculateResult scans completedTrials for
		// gagged trials, and this trial is not among them yet.
		if (SingletonPrefab<Backbone>.instance.tickManager.tickNumber >= startTick + duration){
			CalculateResult();
			product.trials.Remove(this);
			product.completedTrials.Insert(0, this);
			SingletonPrefab<Backbone>.instance.gameGUI.messageQueue.AddTrialCompleteMessage(this);
		}
	}
	
	public Rating GetOverallRating(bool includeSpecial = true){
		return ProductData.GetRating(GetOverallResult(includeSpecial));
	}
	
	/// <summary>
	/// Averages only the positive, non-special results. With none, 0 is rated.
	/// </summary>
	public Rating GetCureRating(){
		int total = 0;
		int n = 0;
		foreach (TrialResult result in results){
			if (result.id == "gag" || result.id == "small" || result.id == "large"){
				continue;
			}
			if (result.result > 0){
				total += result.result;
				n ++;
			}
		}
		// Integer division truncates: results 80 and 61 average to 70.
		return ProductData.GetRating(n == 0 ? 0 : total / n);
	}
	
	public Rating GetSideEffectRating(){
		int total = 0;
		foreach (TrialResult result in results){
			if (result.result <= 0){
				total += result.result;
			}
		}
		// Non-positive results, special ones included, are added to a base of 51. A trial with no
		// side effects rates 51, and one totalling -20 rates 31.
		return ProductData.GetRating(51 + total);
	}
	
	public Rating GetExpOverallRating(bool includeSpecial = true){
		return ProductData.GetRating(GetExpOverallResult(includeSpecial));
	}
	
	public Rating GetExpCureRating(){
		int total = 0;
		int n = 0;
		foreach (TrialResult result in results){
			if (result.id == "gag" || result.id == "small" || result.id == "large"){
				continue;
			}
			if (result.result > 0){
				// The sign of result, not expResult, decides which entries are counted.
				total += result.expResult;
				n ++;
			}
		}
		return ProductData.GetRating(n == 0 ? 0 : total / n);
	}
	
	public Rating GetExpSideEffectRating(){
		int total = 0;
		foreach (TrialResult result in results){
			if (result.result <= 0){
				total += result.expResult;
			}
		}
		return ProductData.GetRating(51 + total);
	}
	
	public string GetCode(Rating r, Rating exp){
		int rating = (int)r;
		int expected = (int)exp;
		// A lower numeric rating than expected returns &trialbetter>, and a higher one returns
		// &trialworse>.
		if (rating < expected){
			return "&trialbetter>";
		} else if (rating > expected){
			return "&trialworse>";
		} else {
			return "&trialnormal>";
		}
	}
	
	public string GetCompOverallRatingCode(){
		return GetCode(GetOverallRating(false), GetExpOverallRating(false));
	}
	
	public string GetCompCureRatingCode(){
		return GetCode(GetCureRating(), GetExpCureRating());
	}
	
	public string GetCompSideEffectRatingCode(){
		return GetCode(GetSideEffectRating(), GetExpSideEffectRating());
	}
	
	public int GetOverallResult(bool includeSpecial = true){
		int totalPos = 0;
		int totalNeg = 0;
		int numberPos = 0;
		foreach (TrialResult result in results){
			// Positive results are averaged and non-positive ones added: results 80, 60 and -10
			// give 140/2 - 10 = 60.
			if (!includeSpecial && (result.id == "gag" || result.id == "small" || result.id == "large")){
				continue;
			}
			if (result.result > 0){
				totalPos += result.result;
				numberPos ++;
			} else {
				totalNeg += result.result;
			}
		}
		return (numberPos == 0 ? 0 : totalPos / numberPos) + totalNeg;
	}
	
	public int GetExpOverallResult(bool includeSpecial = true){
		int totalPos = 0;
		int totalNeg = 0;
		int numberPos = 0;
		foreach (TrialResult result in results){
			if (!includeSpecial && (result.id == "gag" || result.id == "small" || result.id == "large")){
				continue;
			}
			if (result.result > 0){
				// As in GetOverallResult, the sign of result decides the group while the values
				// summed are expResult.
				totalPos += result.expResult;
				numberPos ++;
			} else {
				totalNeg += result.expResult;
			}
		}
		return (numberPos == 0 ? 0 : totalPos / numberPos) + totalNeg;
	}
	
	private void CalculateResult(){
		// for each effect in the product but not in the trial (if applicable), we need a new trial result object
		foreach(Effect effect in product.GetActiveEffects()){
			// The effect results come first, so the large-trial entry below is computed from them
			// alone.
			results.Add(new TrialResult(effect, product, numberOfPatients, (float)accuracyFactor));
		}
		// - if there aren't enough volunteers to have accurate and statistical results (usually happens when you are inexpert and rush the phase before any reqests are made) add "not accurate enough" rating
		// - but else, if there are loads of volunteers, have an accuracy rating with lowers response rate but so uniform data that you don't get any volatility
		if (numberOfPatients < 30 + Random.Range(-5,5)){
			results.Add(new TrialResult("small"));
		} else if (numberOfPatients > 60 + Random.Range(-5,5)){
			results.Add(new TrialResult("large", GetOverallResult()));
		}
		
		// One gag entry is added for each earlier completed trial that was gagged.
		foreach(TrialData trial in product.completedTrials){
			if (trial.gagged){
				results.Add(new TrialResult("gag"));
			}
		}
	}
	
	public string GetResultDescriptions(){
		string resultDesc = string.Empty;
		foreach (TrialResult result in results){
			resultDesc = result.AddResultDesc(resultDesc, numberOfPatients);
		}
		// Each result gives one line, and a blank line separates the localized closing text.
		resultDesc += "\n\n" + SingletonPrefab<Backbone>.instance.SS("&trialcompletetext3>");
		return resultDesc;
	}
	
	public string GetResultRatings(){
		string resultString = string.Empty;
		foreach (TrialResult result in results){
			resultString = result.AddResultRating(resultString);
		}
		resultString += "\n\n" + ProductData.GetStringByRating(GetOverallRating());
		return resultString;
	}
}
