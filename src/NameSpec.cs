/*
 * Builds chemical-style drug names from word lists loaded into this object. GetThirdPartFromType
 * picks the word list for a drug form. The two GetChemicalName overloads then combine that list
 * with the other parts. The first overload is repeatable for a given number, while the second
 * draws random words. The entries of order decide which parts appear and in what sequence.
 */
using UnityEngine;

public class NameSpec {
  public string[] order;
  public bool includeSpaces;
  public string[] firstPart;
  public string[] secondPart;
  public string[] powders {get; set;}
  public string[] crystals {get; set;}
  public string[] solutions {get; set;}
  public string[] oils {get; set;}
  public string[] amber {get; set;}
  public string[] gem {get; set;}
  public string[] ore {get; set;}
  public string[] pellets {get; set;}
  public string[] rbflask {get; set;}
  public string[] shavings {get; set;}
  public string[] gases {get; set;}
  public string[] pills {get; set;}
  public string[] creams {get; set;}
  public string[] syringes {get; set;}
  public string[] sachets {get; set;}
  public string[] chemicalStarts {get; set;}
  public string[] chemicalEnds {get; set;}

  public NameSpec() {
  }

  /// <summary>
  /// Each drug form maps to its own array. A type not matched by any branch returns null.
  /// </summary>
  public string[] GetThirdPartFromType(Drug.Type type) {
    if (type == Drug.Type.POWDER) {
      return powders;
    }
    if (type == Drug.Type.SOLUTION) {
      return solutions;
    }
    if (type == Drug.Type.OIL) {
      return oils;
    }
    if (type == Drug.Type.CRYSTAL) {
      return crystals;
    }
    if (type == Drug.Type.GAS) {
      return gases;
    }
    if (type == Drug.Type.AMBER) {
      return amber;
    }
    if (type == Drug.Type.GEM) {
      return gem;
    }
    if (type == Drug.Type.ORE) {
      return ore;
    }
    if (type == Drug.Type.PELLETS) {
      return pellets;
    }
    if (type == Drug.Type.RBFLASK) {
      return rbflask;
    }
    if (type == Drug.Type.SHAVINGS) {
      return shavings;
    }
    if (type == Drug.Type.PILL) {
      return pills;
    }
    if (type == Drug.Type.CREAM) {
      return creams;
    }
    if (type == Drug.Type.SACHET) {
      return sachets;
    }
    if (type == Drug.Type.SYRINGE) {
      return syringes;
    }
    return null;
  }

  /// <summary>
  /// The same stringValue indexes every array modulo its length, so a given number always yields
  /// the same name. For example, 7 with 3 form words, 4 starts and 5 ends picks indices 1, 3 and 2.
  /// Only order[0] is checked: "type" puts the form word in front, and anything else puts it last.
  /// </summary>
  public string GetChemicalName(int stringValue, Drug.Type type) {
    string[] thirdParts = GetThirdPartFromType(type);
    if (order[0] == "type") {
      return thirdParts[stringValue % thirdParts.Length] + " " + chemicalStarts[stringValue % chemicalStarts.Length] + chemicalEnds[stringValue % chemicalEnds.Length];
    }
    return chemicalStarts[stringValue % chemicalStarts.Length] + chemicalEnds[stringValue % chemicalEnds.Length] + " " + thirdParts[stringValue % thirdParts.Length];
  }

  /// <summary>
  /// Each part in order contributes one random word. The value "type" draws from the form list, and
  /// any other value is read by reflection as a public field of this object with that name. A space
  /// goes between parts only when includeSpaces is set, never before the first one.
  /// </summary>
  public string GetChemicalName(Drug.Type type) {
    string name = string.Empty;
    foreach(string part in order) {
      if (name != string.Empty && includeSpaces) {
        name += " ";
      }
      if (part == "type") {
        name += TWMath.GetRandomValueFromArray(GetThirdPartFromType(type));
      } else {
        name += TWMath.GetRandomValueFromArray((string[])this.GetType().GetField(part).GetValue(this));
      }
    }
    return name;
  }

}
