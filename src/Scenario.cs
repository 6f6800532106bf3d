/*
 * Pairs a scenario's map generator with the challenges set on it.
 */
using UnityEngine;
using LitJson;

public class Scenario {
	
	public MapGenerator scenario;
	public Challenge[] challenges;
	
	public bool nextUnderneath;
	
	public Scenario(){
		
	}
}
