/*
 * Defines one research node: its position, project size, duration, yields and links to other
 * nodes. CacheConnections resolves each connection's id against the store once. GetConnection then
 * matches nodes by reference against those cached specs.
 */
using System;
using UnityEngine;

public class ResearchSpec {
	public double x;
	public double y;
	public string id;
	public int projectSize;
	public int duration;
	public Yield[] yields;
	public Yield[][] upgrades;
	public Connection[] connections;
	
	public ResearchSpec(){
		
	}
	
	public float GetX(){
		return (float)x;
	}
	
	public float GetY(){
		return (float)y;
	}
	
	public void CacheConnections(){
		if (connections != null){
			foreach (Connection c in connections){
				c.CacheSpec();
			}
		}
	}
	
	public int GetUpgradeCost(int level){
		// Doubles per level: level 0 costs 1 and level 3 costs 8.
		return Mathf.RoundToInt(Mathf.Pow(2,level));
	}
	
	public EquipmentSpec GetMachine(){
		// Any failure here, such as an empty yields array, a null string or an id missing from the
		// store, is swallowed and gives null.
		try {
			string machineId = yields[0].stringValue;
			if (machineId.Contains("unlock_machine")){
				// The machine id is the text after the first dot of the yield string.
				return SingletonPrefab<Backbone>.instance.store.equipmentSpecsById[machineId.Split('.')[1]];
			}
		} catch (Exception){}
		return null;
	}
	
	public Connection GetConnection(ResearchSpec otherSpec){
		foreach (Connection c in connections){
			if (c != null && c.GetSpec() == otherSpec){
				return c;
			}
		}
		return null;
	}
	
	public int GetAdjustedDuration(){
		// Divides by the game's researchSpeed: a duration of 100 at speed 2 gives 50.
		return Mathf.RoundToInt((float)duration / (float)SingletonPrefab<Backbone>.instance.currentGame.gameSettings.researchSpeed);
	}
	
	public class Yield {
		public string stringValue;
		public IntValue intValue;
		public IntValue floatValue;
		public IntArrayValue intArrayValue;
		
		public Yield(){
		}
	}
	
	public class Connection {
		ResearchSpec spec; // link to spec
		
		public string id; // id of the connected research
		public string start;
		public string end;
		public bool receive;
		
		public Connection(){
		}
		
		public void CacheSpec(){
			spec = SingletonPrefab<Backbone>.instance.store.researchById[id];
		}
		
		public ResearchSpec GetSpec(){
			return spec;
		}
	}
	
	public class IntValue {
		public string id;
		public int change;
		
		public IntValue(){
		}
	}
	
	public class IntArrayValue {
		public string id;
		public int[] array;
		
		public IntArrayValue(){
		}
	}
}
