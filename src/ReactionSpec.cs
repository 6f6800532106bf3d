/*
 * Describes a reaction through three optional variants, upgrade, degrade and remove, each with a
 * concentration range and optional machine and catalyst requirements. Init gathers them into a
 * fixed array and must run before product, reqConc, CheckHow or CheckConc, which iterate that
 * array. Those members use the first non-null variant in the order upgrade, remove, degrade.
 */
using System;
using UnityEngine;
 
public class ReactionSpec{
	public Upgrade upgrade;
	public Degrade degrade;
	public Remove remove;
	
	private How[] howTypes;
	
	public ReactionSpec(){
	}
	
	public class How {
		public int process;
		public string machine;
		public int after;
		// just one, the id of a catalyst effect
		public string combine;
		public string final;
		
		public How(){
		}
		
		public bool CheckHow(string machineId, Drug.Type outputDrugType, Effect[] effects){
			// A null machine accepts any machine id.
			if (machine != null && !machine.Equals(machineId)){
				return false;
			}
			if (combine != null){
				if (effects == null || effects.Length == 0){
					return false;
				}
				// The check passes as soon as any effect's catalyst equals combine. Reaching the
				// last index without a match fails it, even when that last entry is null.
				for (int i = 0; i < effects.Length; ++i){
					Effect effect = effects[i];
					if (effect != null && combine.Equals(effect.catalyst)){
						break;
					} else if (i == effects.Length-1){
						return false;
					}
				}
			}
			
			return true;
		}
		
		public bool CheckConc(int conc){
			if (conc == -1){ // -1 is when you haven't finished the ingredient yet and therefore don't know the conc
				return true;
			}
			// The range is inclusive and needs a two-element array from GetReqConc: with [20, 40],
			// both 20 and 40 pass while 41 fails.
			if (conc >= GetReqConc()[0] && conc <= GetReqConc()[1]){
				return true;
			}
			return false;
		}
		
		public virtual string GetProduct(){
			return null;
		}
		
		public virtual int[] GetReqConc(){
			return null;
		}
		
		public virtual string GetComboString(StringSafe ss){
			return null;
		}
	}
	
	public class Upgrade : How {
		public string product;
		public int[] conc;
		
		public Upgrade(){
		}
		
		public override string GetProduct(){
			return product;
		}
		
		public override int[] GetReqConc(){
			return conc;
		}
	}
	
	public class Degrade : How {
		public string product;
		public int[] conc;
		
		public Degrade(){
		}

		public override string GetProduct(){
			return product;
		}
		
		public override int[] GetReqConc(){
			return conc;
		}
	}
	
	public class Remove : How {
		public int[] conc;
		
		public Remove(){
		}

		/// <summary>
		/// Remove yields the literal product id "none" rather than null.
		/// </summary>
		public override string GetProduct(){
			return "none";
		}
		
		public override int[] GetReqConc(){
			return conc;
		}
	}
	
	public string product {
		get {
			foreach (How type in howTypes){
				if (type != null){
					return type.GetProduct();
				}
			}
			return null;
		}
	}
				
	public int[] reqConc {
		get {
			foreach (How type in howTypes){
				if (type != null){
					return type.GetReqConc();
				}
			}
			return null;
		}
	}
	
	public void Init(StringSafe ss){
		howTypes = new How[3]{upgrade, remove, degrade};
	}
	
	public bool CheckHow(string id, int conc, Drug.Type outputDrug, Effect[] effects){
		// Returns the outcome of the first variant whose concentration range accepts conc. A later
		// variant is never tried, even if this one fails its machine or catalyst check.
		foreach (How type in howTypes){
			if (type != null && type.CheckConc(conc)){
				return type.CheckHow(id, outputDrug, effects);
			}
		}
		return false;
	}
	
	public bool CheckConc(int conc){
		foreach (How type in howTypes){
			if (type != null){
				return type.CheckConc(conc);
			}
		}
		return false;
	}
}
